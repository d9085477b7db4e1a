using System;
using UnityEngine;

/// <summary>
/// The game's side of the ad network: rewarded videos, interstitials, and curAd for banners.
/// </summary>
public class AdManager
{
    // Video types and interstitial placements the game asks for.
    public const string ADDMONEY_TYPE = "addmoney";
    public const string INTERSECT_CUSTOM_ENDLEVEL = AlneNorAd.PAGE_LEVEL;

    static AdManager _instance;

    public static AdManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new AdManager();
            }
            return _instance;
        }
    }

    public AlneNorAd curAd;

    public void Init()
    {
        curAd = new AlneNorAd();
    }

    /// <summary>
    /// Plays a rewarded video; onWatched(1) is called only when it was watched to the end.
    /// </summary>
    public void PlayVideo(string type, Action<int> onWatched)
    {
        Debug.Log("PlayVideo " + type);
        curAd.PlayVideo(AlneNorAd.PAGE_LEVEL, watched =>
        {
            if (watched)
            {
                onWatched(1);
            }
        });
    }

    /// <summary>
    /// Shows an interstitial at the custom placement if one is given, else at the page named by tag.
    /// </summary>
    public void ShowInterstitial(string tag, string custom = null)
    {
        Debug.Log("ShowInterstitial " + tag);
        curAd.ShowInterstitial(custom ?? tag);
    }
}
