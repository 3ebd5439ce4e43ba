// Stand-in for the SSAgent ads plugin and the ironSource SDK names it uses: a rewarded video is always available and
// is reported watched to the end, and an interstitial closed, on the next frame (as the ad network calls back after
// the ad); banner calls are accepted. Each call is printed.
using System;
using UnityEngine;

public class SSAgent
{
    static SSAgent instance;

    public static SSAgent Instance => instance ?? (instance = new SSAgent());

    public static void createInstanceIfNeeded() { if (instance == null) instance = new SSAgent(); }

    public bool isVideoAdsAvailable(string placement) { return true; }
    public bool isInterstitialsAvailable() { return true; }

    public bool showVideoAds(string placement, Action<bool> callback)
    {
        Debug.Log("[Ads] rewarded video " + placement + " watched to the end");
        NextFrame(() => callback(true));
        return true;
    }

    public bool showInterstitials(string placement, Action callback)
    {
        Debug.Log("[Ads] interstitial " + placement + " shown");
        NextFrame(callback);
        return true;
    }

    public void showBanner(IronSourceBannerSize size, IronSourceBannerPosition position, string placement)
    {
        Debug.Log("[Ads] banner " + placement + " " + size.Description + " at " + position);
    }

    public void deleteBanner() { Debug.Log("[Ads] banner removed"); }

    static void NextFrame(Action callback)
    {
        Action once = null;
        once = () =>
        {
            Engine.FrameTick -= once;
            callback?.Invoke();
        };
        Engine.FrameTick += once;
    }
}

public static class IronSource
{
    public static IronSourceIAgent Agent { get; } = new IronSourceIAgent();
}

public class IronSourceIAgent
{
    public void validateIntegration() { Debug.Log("[ironSource] integration valid"); }
}

public class IronSourceBannerSize
{
    public static IronSourceBannerSize BANNER { get; } = new IronSourceBannerSize("BANNER");

    IronSourceBannerSize(string description) { Description = description; }

    internal string Description { get; }
}

public enum IronSourceBannerPosition { TOP = 1, BOTTOM = 2 }
