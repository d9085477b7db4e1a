using UnityEngine;

namespace ClientCore
{
    // What the UI manager hands back for an opened window.
    public interface WPanelInterface
    {
        GameObject GetGameObject();
    }

    // A window opened by name through UIManagerT.
    public class WWindow : MonoBehaviour, WPanelInterface
    {
        public GameObject GetGameObject()
        {
            return gameObject;
        }
    }
}
