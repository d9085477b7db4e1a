/*
 * Writes one race result into the text fields: a WIN or LOSE label, and the numbers rounded and
 * suffixed for display.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

// The result texts of a multiplayer race.
public class MultiSettlement : MonoBehaviour
{
    public Text txtResult;
    public Text txtGold;
    public Text txtDistance;
    public Text txtTime;
    public Text txtOvertake;
    public Text txtSpeedTime;
    public Text txtOppositeTime;
    public Text txtScore;

    public void ShowContent(bool win, int gold, float distance, float time, int overtakes, float speedTime, float oppositeTime, float score)
    {
        txtResult.text = win ? "WIN" : "LOSE";
        txtGold.text = gold + "";
        // Rounds to two places, so a distance of 12.347 shows as "12.35 KM".
        txtDistance.text = Math.Round(distance, 2) + " KM";
        txtTime.text = Math.Round(time, 1) + " s";
        txtOvertake.text = overtakes + "";
        txtSpeedTime.text = Math.Round(speedTime, 1) + " s";
        txtOppositeTime.text = Math.Round(oppositeTime, 1) + " s";
        // The cast truncates, so a score of 98.9 shows as 98.
        txtScore.text = (int)score + "";
    }
}
