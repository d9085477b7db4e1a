using System;
using UnityEngine;

// The new player's tutorial on the HUD: the "you hit the model car" tip, and its end.
public class UINewBie : MonoBehaviour
{
    // The HUD's tutorial, which starts hidden.
    public static UINewBie instance
    {
        get { return HUD.instance != null ? HUD.instance.uiNewBiew : null; }
    }

    public Action onEnd;
    public GameObject hitTip;

    // The bike has slid back after bumping the model car: show the tip and let the ride go on.
    public void HitModelCar()
    {
        hitTip.SetActive(true);
        GameStateManager.state = GameState.Running;
    }

    // The tutorial run is over: hide it and report the end once.
    public void Finish()
    {
        gameObject.SetActive(false);
        Action end = onEnd;
        onEnd = null;
        if (end != null)
        {
            end();
        }
    }
}
