using System.Collections;
using UnityEngine;

// Slides a panel in (shown at once, in place after the delay) and out (hidden after the delay).
// The extra flags of the callers (easing options of the original tween) are accepted and not used.
public class UITweener : MonoBehaviour
{
    public bool isIn;

    public void MoveIn(float delay = 0f, params bool[] flags)
    {
        gameObject.SetActive(true);
        if (delay <= 0f || !gameObject.activeInHierarchy)
        {
            isIn = true;
            return;
        }
        StopAllCoroutines();
        StartCoroutine(Move(delay, true));
    }

    public void MoveOut(float delay = 0f, params bool[] flags)
    {
        isIn = false;
        if (delay <= 0f || !gameObject.activeInHierarchy)
        {
            gameObject.SetActive(false);
            return;
        }
        StopAllCoroutines();
        StartCoroutine(Move(delay, false));
    }

    private IEnumerator Move(float delay, bool moveIn)
    {
        yield return new WaitForSeconds(delay);
        isIn = moveIn;
        if (!moveIn)
        {
            gameObject.SetActive(false);
        }
    }
}
