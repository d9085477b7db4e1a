using UnityEngine;

/// <summary>The daily-prize marks: PlayerPrefs "DailyPrize_d" is set when streak day d (1..5) has been claimed.</summary>
public class DailyPrizeManager
{
    public const string DAILY_PRIZE_KEY = "DailyPrize_";
    public const int MAX_DAY = 5;

    static DailyPrizeManager _instance;
    public static DailyPrizeManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new DailyPrizeManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Deletes the marks of days day..MAX_DAY. PlayerData.CalcContinueStartDay calls it with 0 when
    /// the streak breaks (every mark goes, the prizes start over) and with 5 when the streak stays
    /// at its top (the last day's prize can be claimed again each day).
    /// </summary>
    public void DeleteDailyKey(int day)
    {
        for (int d = day; d <= MAX_DAY; d++)
        {
            PlayerPrefs.DeleteKey(DAILY_PRIZE_KEY + d);
        }
    }
}
