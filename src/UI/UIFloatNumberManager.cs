/*
 * Each call spawns a Text child at the given point under this object and starts a coroutine that
 * tweens it upward and destroys it. lastTexts records only what was shown, not what is still on
 * screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Floating texts (overtake bonus) that rise from a screen point and vanish after a second.
public class UIFloatNumberManager : MonoBehaviour
{
    public List<string> lastTexts = new List<string>();

    public void ShowDamage(Vector3 screenPos, string text)
    {
        lastTexts.Add(text);
        // Only the ten newest texts are kept, so the eleventh call drops the oldest.
        if (lastTexts.Count > 10)
        {
            lastTexts.RemoveAt(0);
        }
        GameObject go = new GameObject("FloatText");
        go.transform.SetParent(transform, false);
        go.transform.position = screenPos;
        go.AddComponent<Text>().text = text;
        StartCoroutine(Float(go));
    }

    private IEnumerator Float(GameObject go)
    {
        iTween.MoveTo(go, iTween.Hash("position", go.transform.position + new Vector3(0f, 100f, 0f), "time", 1f));
        yield return new WaitForSeconds(1f);
        Destroy(go);
    }
}
