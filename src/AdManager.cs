/*
 * Shows interstitial (full-screen) and rewarded-video ads through the MoPub plugin from one
 * persistent object. Setup must run first: it loads the plugins, creates the banner, subscribes
 * handlers to MoPubManager events and restores the rewarded-video timestamps saved in PlayerPrefs.
 * The event handlers keep the hasFS and hasRV flags and the last-shown times up to date. Public
 * calls such as ConditionalShowAndLoadFS and ShowRV use those times to space ads apart. Update and
 * OnApplicationPause request a new rewarded video once its 45-minute cooldown is nearly over.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System;
using System.Collections.Generic;
using System.Text;

public class AdManager : MonoBehaviour {
	/// <summary>
	/// Singleton reference taken by the first instance to wake; any later duplicate destroys its
	/// own GameObject.
	/// </summary>
	public static AdManager instance;
	//vars for mopub setup
	const string iOSBannerId = "YOUR_IOS_BANNER_AD_UNIT_ID";
	const string iOSFsId = "YOUR_IOS_INTERSTITIAL_AD_UNIT_ID";
	const string iOSRvId = "YOUR_IOS_REWARDED_VIDEO_AD_UNIT_ID";
	const string androidBannerId = "YOUR_ANDROID_BANNER_AD_UNIT_ID";
	const string androidFsId = "YOUR_ANDROID_INTERSTITIAL_AD_UNIT_ID";
	const string androidRvId = "YOUR_ANDROID_REWARDED_VIDEO_AD_UNIT_ID";
	//ad ids converted by the android setup method
	private string[] androidBannerIds;
	private string[] androidFsIds;
	private string[] androidRvIds;
	private bool hasFS = false;
	private bool hasRV= false;
	private int retryCount = 0;
	/// <summary>
	/// Time of the last interstitial shown, or of Start or Setup before any ad has shown; both
	/// interstitial spacing checks measure from it.
	/// </summary>
	private DateTime lastFSAdTime;
	/// <summary>
	/// Stays true until the first interstitial passes the 90-second gate in ShowFS, and picks the
	/// longer first-ad interval while it is true.
	/// </summary>
	public bool isFirstFSAd;
	private DateTime lastRVAdTime;
	private DateTime lastRVRequestTime;
	/// <summary>
	/// Starts at DateTime.MinValue, so the first LoadFS is not throttled and the one-hour check in
	/// OnApplicationPause passes until a request is made.
	/// </summary>
	private DateTime lastFSAdRequest;

	/// <summary>
	/// Keeps OnApplicationPause from requesting ads before Setup has subscribed the handlers and
	/// restored the saved times.
	/// </summary>
	private bool hasSetupYet = false;

	void Awake() {
		if (instance == null) {
			instance = this;
		} else if (instance != this) {
			Destroy (gameObject);
		}
		// Keeps the ad state and event subscriptions alive across scene loads.
		DontDestroyOnLoad (gameObject);
	}

	void Start() {
		retryCount = 0;
		lastFSAdTime = System.DateTime.Now;
		isFirstFSAd = true;
	}

	public void Setup() {
		//convert the android ads into array for use
		androidBannerIds = new string[]{ androidBannerId };
		androidFsIds = new string[] { androidFsId };
		androidRvIds = new string[] { androidRvId };
		string[] iosBannerIds = new string[]{ iOSBannerId };
		string[] iosFsIds = new string[]{ iOSFsId };
		string[] iosRvIds = new string[]{ iOSRvId };

		// The plugin loaders get only the Android unit ids, and every later request, show and
		// banner call also uses the Android ids.
		MoPub.loadBannerPluginsForAdUnits(androidBannerIds);
		MoPub.loadInterstitialPluginsForAdUnits(androidFsIds);
		MoPub.loadRewardedVideoPluginsForAdUnits (androidRvIds);
		LoadBanner ();
		MoPub.initializeRewardedVideo();

		// The clicked event has two handlers, and both run on each interstitial click.
		MoPubManager.onInterstitialClickedEvent += TenjinPersistentObj.OnAdClicked;
		MoPubManager.onInterstitialShownEvent += InterstitialShown;
		MoPubManager.onInterstitialExpiredEvent += InterstitialExpired;
		MoPubManager.onInterstitialClickedEvent += InterstitialClicked;
		MoPubManager.onInterstitialFailedEvent += InterstitialFailed;
		MoPubManager.onInterstitialLoadedEvent += InterstitialLoaded;
		MoPubManager.onInterstitialDismissedEvent += InterstitialDismissed;


		MoPubManager.onRewardedVideoLoadedEvent += RewardedVideoHasLoaded;
		MoPubManager.onRewardedVideoFailedEvent += RewardedVideoFailed;
		// Load failures and play failures go to the same handler, so either kind counts toward the
		// retry limit.
		MoPubManager.onRewardedVideoFailedToPlayEvent += RewardedVideoFailed;
		MoPubManager.onRewardedVideoShownEvent += RewardedVideoShown;
		MoPubManager.onRewardedVideoExpiredEvent += RewardedVideoExpired;
		MoPubManager.onRewardedVideoReceivedRewardEvent += RewardedVideoRewardEvent;

		// Times are stored as DateTime.ToBinary values written as decimal strings; without a saved
		// key the field stays DateTime.MinValue, so the cooldown reads as long expired.
		if (PlayerPrefs.HasKey ("lastAdTime")) {
			lastRVAdTime = DateTime.FromBinary (Int64.Parse (PlayerPrefs.GetString ("lastAdTime")));
		}
		if (PlayerPrefs.HasKey ("lastRVAdRequestTime")) {
			lastRVRequestTime = DateTime.FromBinary (Int64.Parse (PlayerPrefs.GetString ("lastRVAdRequestTime")));
		}

		lastFSAdTime = DateTime.Now;
		// Requests a rewarded video at once when none is cached and at most one minute of cooldown
		// is left; a video shown 44.5 minutes ago gives 0.5.
		if (!HasRV () && GetRVTimeTillUp () <= 1) {
			LoadRV ();
		}
		// The first interstitial request waits 20 seconds, and LoadFS still applies its level and
		// purchase checks when it runs.
		Invoke ("LoadFS", 20);

		hasSetupYet = true;
	}

	public DateTime GetLastRVAdTime() {
		return lastRVAdTime;
	}

	public void LoadBanner() {
		//only show banner on level 1 and after
		if (NewGameDataManager.GetSessions () <= 1) {
			return;
		}

		if (NewGameDataManager.HasRemovedAds ()) {
			return;
		}
		MoPub.createBanner(androidBannerId, MoPubAdPosition.BottomCenter);
	}
	
	public void LoadRV() {
		// The request time is saved before the request is sent, which restarts the window that
		// RVLoadedTimerUp checks in Update.
		lastRVRequestTime = DateTime.Now;

		PlayerPrefs.SetString ("lastRVAdRequestTime", lastRVRequestTime.ToBinary().ToString());
		
		MoPub.requestRewardedVideo(androidRvId );
	}

	public void LoadFS() {
		if (NewGameDataManager.CurrentLevelNumber < 14) {
			print ("Skipping FS ad load - before level 15");
			return;
		}
		
		if (NewGameDataManager.HasRemovedAds ()) {
			print ("Skipping fs ad load - bought ad removal IAP");
			return;
		}

		// Allows one request per 27 seconds; lastFSAdRequest is set only after a request has
		// actually been sent.
		if ((DateTime.Now - lastFSAdRequest).TotalSeconds < 27) {
			print ("Skipping load - less than 30 seconds since last show ad. The ad was not consumed. Most likely show was called before the ad loaded fully.");
			return;
		}
		print ("load fs");
		MoPub.requestInterstitialAd(androidFsId, string.Empty);
		lastFSAdRequest = DateTime.Now;
	}

	public bool ConditionalShowAndLoadFS() {
		print ("ConditionalShowAndLoadFS");
		// The gate is 90 seconds before the first ad and 60 seconds after it. ShowFS re-checks its
		// own limits and may still refuse, but once this gate passes, a load is scheduled 1.5
		// seconds later either way.
		if (isFirstFSAd) {
			if (GetSecondsSinceLastFS () > 90) {
				bool shown = ShowFS ();
				Invoke ("LoadFS", 1.5f);
				return shown;
			}
			return false;
		} else {
			if (GetSecondsSinceLastFS() > 60) {
				bool shown = ShowFS ();
				Invoke ("LoadFS", 1.5f);
				return shown;
			}
			return false;
		}			
	}

	public bool HasFS() {
		print ("has fs: " + hasFS.ToString());
		return hasFS;
	}

	public bool ShowFS() {
		if (NewGameDataManager.HasRemovedAds ()) {
			print ("Skipping show fs ad - bought ad removal IAP");
			return false;
		}

		if (NewGameDataManager.CurrentLevelNumber < 15) {
			return false;
		}
		
		//check if this is the first ad
		if (isFirstFSAd) {
			// With 89.5 seconds elapsed, 89 - 89.5 is negative and the ad shows; at exactly 89
			// seconds it is skipped.
			if (89 - (DateTime.Now - lastFSAdTime).TotalSeconds >= 0) {
					print ("Skipping first ad, hasn't played more than 90 seconds yet");
					return false;
			}
			// Cleared before the show call so that every later ad uses the 60-second spacing.
			isFirstFSAd = false;
		} else { //check for 1 minute intervals starting from the first ad
			if (59 - (DateTime.Now - lastFSAdTime).TotalSeconds >= 0) {
					print ("Skipping ad, hasn't been more than 1 minute since last ad");
					return false;
			}
		}

		print ("show fs");
		MoPub.showInterstitialAd(androidFsId);
		lastFSAdTime = DateTime.Now;
		return true;
	}

	public double GetSecondsSinceLastFS() {
		return (DateTime.Now - lastFSAdTime).TotalSeconds;
	}

	// <<<<<<<<<<<<<<<<<<<< INTERSTITIAL CALLBACK METHODS >>>>>>>>>>>>>>>>>>>>>>>> //

	void InterstitialShown(string adId) {
		// A shown ad is used up, so the ready flag is cleared and the spacing timer restarts from
		// the moment the ad was displayed.
		hasFS = false;
		lastFSAdTime = DateTime.Now;
		Analytics.CustomEvent("FSAdShown");
	}

	void InterstitialExpired(string adId) {
		hasFS = false;
	}

	void InterstitialClicked(string adId) {
	}

	void InterstitialFailed(string errorMsg) {
		//signal no ad ready
		hasFS = false;
		Analytics.CustomEvent ("FSAdFailed", new Dictionary<string, object>{{ "reason", errorMsg }});
	}
	
	void InterstitialLoaded(string adId){
		hasFS = true;
	} 
	
	void InterstitialDismissed(string adId) {
	}
	//---------------------------- RV --------------------------- //
	
	public bool HasRV() {
		return MoPub.hasRewardedVideo(androidRvId);
	}

	/// <summary>
	/// True once at least 43 minutes have passed since the last request or show, since 44 - 43 = 1.
	/// </summary>
	public bool RVLoadedTimerUp() {
		return 44 - (DateTime.Now - lastRVRequestTime).TotalMinutes <= 1;
	}

	void ResetRVLoadedTimer() {
		lastRVRequestTime = DateTime.Now;
		PlayerPrefs.SetString("lastRVAdRequestTime", lastRVRequestTime.ToBinary().ToString());
	}

	public bool RVTimerUp() {
		// Cooldown of 45 minutes after a rewarded video was shown. GetRVTimeTillUp goes negative
		// once it has expired; 50 minutes ago gives -5.
		return 45 - (DateTime.Now - lastRVAdTime).TotalMinutes <= 0;
	}

	public double GetRVTimeTillUp() {
		return 45 - (DateTime.Now - lastRVAdTime).TotalMinutes;
	}

	public void ShowRV() {
		// Restarting the request timer on show makes Update wait another 43 minutes before it
		// requests again.
		ResetRVLoadedTimer ();
		MoPub.showRewardedVideo(androidRvId);
	}
	
	void RewardedVideoHasLoaded(string adUnitId){    
		hasRV = true;
	}

	void RewardedVideoRewardEvent(MoPubManager.RewardedVideoData rvData) {
		// Each reward event grants 10 stars.
		NewGameDataManager.AddStars (10);
	}

	void RewardedVideoShown(string adUnitId) {
		hasRV = false;
        lastRVAdTime = DateTime.Now;
        PlayerPrefs.SetString("lastAdTime", lastRVAdTime.ToBinary().ToString());
		Analytics.CustomEvent ("RVAdShown");
	}
	
	void RewardedVideoExpired(string adUnitId) {
		hasRV = false;
		LoadRV ();
	}

	void RewardedVideoFailed(string errorMsg) {
		hasRV = false;

		// retryCount is reset only in Start, so within a run only the first failure triggers an
		// immediate reload.
		retryCount++;
		if (retryCount < 2) {
			Debug.Log ("Retrying load. Attempt Number: " + retryCount);
			LoadRV ();
		}

		Debug.Log ("MoPub rewarded video failed or failed to play: " + errorMsg);
		Analytics.CustomEvent ("RVAdFailed", new Dictionary<string, object>{{ "reason", errorMsg }});
	}


	void Update() {
		// Runs every frame and requests only when the cooldown is within a minute of ending, no
		// video is cached and at least 43 minutes have passed since the last request. That last
		// condition keeps the request from repeating frame after frame.
		if (GetRVTimeTillUp () <= 1 && RVLoadedTimerUp() && !HasRV ()) {
			LoadRV ();
		}
	}

	public void OnApplicationPause(bool pause) {
		if (!hasSetupYet) {
			return;
		}
		if (!pause) { //if app is unpaused - because ad loading that is close to 45 minutes will expire if user plays for more than an hour
			if (!HasRV () && GetRVTimeTillUp() <= 1) {
				LoadRV ();
			}
		}

		// Requests an interstitial on any pause or resume when no request has been made in the
		// last hour, including when none has ever been made.
		if (lastFSAdRequest <= DateTime.Now.AddHours(-1)) {
			LoadFS ();
		}
	}
}
