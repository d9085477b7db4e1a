// Stand-in for the ad network SDK: nothing is loaded unless a test loads it (LoadVideo,
// LoadBanner, LoadInterstitial); shows and plays consume what is loaded. Every call is logged.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Ad network client: banners, interstitials, rewarded videos and event tracking.</summary>
public class AlneNorAd
{
    public const string PAGE_MAIN = "main", PAGE_PAUSE = "pause", PAGE_LEVEL = "level";
    public const int TOP = 0, BOTTOM = 1;

    public bool bannerVisible;
    public int interstitialsShown;
    public List<string> trackedEvents = new List<string>();

    bool _videoLoaded, _bannerLoaded, _interstitialLoaded;

    // Test hooks: load one ad of a kind.
    public void LoadVideo() { Log("LoadVideo"); _videoLoaded = true; }
    public void LoadBanner() { Log("LoadBanner"); _bannerLoaded = true; }
    public void LoadInterstitial() { Log("LoadInterstitial"); _interstitialLoaded = true; }

    public bool HasVideo(string page)
    {
        Log("HasVideo " + page + ": " + _videoLoaded);
        return _videoLoaded;
    }

    public bool HasBanner()
    {
        Log("HasBanner: " + _bannerLoaded);
        return _bannerLoaded;
    }

    public void ShowBanner(int position, string page)
    {
        Log("ShowBanner " + (position == TOP ? "top" : "bottom") + " " + page);
        if (_bannerLoaded)
            bannerVisible = true;
    }

    public void HideBanner()
    {
        Log("HideBanner");
        bannerVisible = false;
    }

    public void HideNative()
    {
        Log("HideNative");
    }

    public void TrackEvent(string token)
    {
        Log("TrackEvent " + token);
        trackedEvents.Add(token);
    }

    /// <summary>Shows a loaded interstitial and consumes it; false when none is loaded.</summary>
    public bool ShowInterstitial(string page)
    {
        Log("ShowInterstitial " + page + ": " + _interstitialLoaded);
        if (!_interstitialLoaded)
            return false;
        _interstitialLoaded = false;
        interstitialsShown++;
        return true;
    }

    /// <summary>Plays a loaded video and consumes it; reports whether one was played to the end.</summary>
    public void PlayVideo(string page, Action<bool> onFinished)
    {
        bool played = _videoLoaded;
        _videoLoaded = false;
        Log("PlayVideo " + page + ": " + played);
        onFinished?.Invoke(played);
    }

    static void Log(string message)
    {
        Debug.Log("[Ad] " + message);
    }
}
