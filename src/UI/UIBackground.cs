using UnityEngine;

// The dimming background behind a popup: shown while active.
public class UIBackground : MonoBehaviour
{
    public bool isActive
    {
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
    }
}
