using System.Collections;
using UnityEngine;

// A stamp that drops from twice its size onto the panel.
public class UIScaler : MonoBehaviour
{
    public void ScaleToSmall(float delay)
    {
        StartCoroutine(Scale(delay));
    }

    private IEnumerator Scale(float delay)
    {
        yield return new WaitForSeconds(delay);
        transform.localScale = Vector3.one * 2f;
        iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one, "time", 0.3f));
    }
}
