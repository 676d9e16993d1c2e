// Stand-in for the ad SDKs: Unity Ads (UnityEngine.Advertisements) and MoPub. Ads are always
// ready, load at once and "show" by raising the SDK's events; one stderr line a call (readiness
// queries, polled every frame, print nothing).
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        /// <summary>
        /// Always true here, even with nothing loaded; Unity Ads reports ready only once the
        /// placement's ad has loaded.
        /// </summary>
        public static bool IsReady(string placementId) => true;

        /// <summary>The ad is watched to the end.</summary>
        public static void Show(string placementId, ShowOptions options)
        {
            Console.Error.WriteLine("[ads] Show " + placementId + ": finished");
            // Reports Finished at once, before Show returns; the real SDK reports after the ad is
            // shown, and may report Skipped or Failed.
            options.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}

public enum MoPubAdPosition { BottomCenter }

/// <summary>The SDK's callbacks, raised by MoPub's calls.</summary>
public static class MoPubManager
{
    public class RewardedVideoData { }

    public static Action<string> onInterstitialClickedEvent, onInterstitialShownEvent, onInterstitialExpiredEvent,
        onInterstitialFailedEvent, onInterstitialLoadedEvent, onInterstitialDismissedEvent;
    public static Action<string> onRewardedVideoLoadedEvent, onRewardedVideoFailedEvent, onRewardedVideoFailedToPlayEvent,
        onRewardedVideoShownEvent, onRewardedVideoExpiredEvent;
    public static Action<RewardedVideoData> onRewardedVideoReceivedRewardEvent;
}

public static class MoPub
{
    private static readonly HashSet<string> rewardedVideos = new HashSet<string>();

    private static void Log(string line) => Console.Error.WriteLine("[ads] " + line);

    public static void loadBannerPluginsForAdUnits(string[] adUnitIds) => Log("loadBannerPlugins " + string.Join(",", adUnitIds));
    public static void loadInterstitialPluginsForAdUnits(string[] adUnitIds) => Log("loadInterstitialPlugins " + string.Join(",", adUnitIds));
    public static void loadRewardedVideoPluginsForAdUnits(string[] adUnitIds) => Log("loadRewardedVideoPlugins " + string.Join(",", adUnitIds));
    public static void createBanner(string adUnitId, MoPubAdPosition position) => Log("banner " + adUnitId + " at " + position);
    public static void initializeRewardedVideo() => Log("initializeRewardedVideo");

    public static void requestRewardedVideo(string adUnitId)
    {
        // Loads instantly and raises the loaded event before the call returns; MoPub loads over
        // the network and reports later.
        Log("requestRewardedVideo " + adUnitId + ": loaded");
        rewardedVideos.Add(adUnitId);
        MoPubManager.onRewardedVideoLoadedEvent?.Invoke(adUnitId);
    }

    public static bool hasRewardedVideo(string adUnitId) => rewardedVideos.Contains(adUnitId);

    /// <summary>Plays the loaded video to the end (shown, then the reward) and uses it up.</summary>
    public static void showRewardedVideo(string adUnitId)
    {
        if (!rewardedVideos.Remove(adUnitId))
        {
            Log("showRewardedVideo " + adUnitId + ": none loaded");
            MoPubManager.onRewardedVideoFailedToPlayEvent?.Invoke("no rewarded video loaded");
            return;
        }
        Log("showRewardedVideo " + adUnitId + ": rewarded");
        MoPubManager.onRewardedVideoShownEvent?.Invoke(adUnitId);
        MoPubManager.onRewardedVideoReceivedRewardEvent?.Invoke(new MoPubManager.RewardedVideoData());
    }

    public static void requestInterstitialAd(string adUnitId, string keywords = "")
    {
        Log("requestInterstitialAd " + adUnitId + ": loaded");
        MoPubManager.onInterstitialLoadedEvent?.Invoke(adUnitId);
    }

    public static void showInterstitialAd(string adUnitId)
    {
        Log("showInterstitialAd " + adUnitId + ": shown");
        MoPubManager.onInterstitialShownEvent?.Invoke(adUnitId);
    }
}
