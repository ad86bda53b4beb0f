/*
 * Wraps the AdMob banner and interstitial calls in static methods and keeps shared flags (ready,
 * loading, showing, size and placement) that the AdmobAdAgent event handlers update as ads arrive,
 * fail, show or close. init subscribes the handlers and preloads a hidden top banner.
 * Interstitials are loaded only when none is loading or ready; showing one consumes the ready
 * flag, and dismissing it starts the next load. Banners are either repositioned, when a
 * normal-size banner is already loaded, or reloaded. adShouldShow records what callers last asked
 * for, so a banner that reports itself shown after being hidden is hidden again.
 */
using UnityEngine;

public class AdHandler {
	public static bool initialised = false;
	public static bool interstitialReady = false;
	public static bool interstitialLoading = false;
	public static bool wait_for_interstitial = false;
	private static bool _bannerIsShowing = false;
	private static bool _bannerIsReady = false;
	private static bool hasLoadedOne = false;
	private static bool lastWasTop = false;
	public static bool lastWasBig = false;
	private static bool adShouldShow = false;
	
	public static bool bannerIsShowing{
		get{
			return _bannerIsShowing;	
		}
	}
	
	public static bool bannerIsReady{
		get{
			return _bannerIsReady;	
		}
	}
	
	//ADMOB SETUP
	public static void init(bool force = false){
		// With force the subscriptions run again, adding each handler once more to its event.
		if(initialised == false || force){
			initialised = true;
			AdmobAdAgent.OnFailedToReceiveAd += HandleAdmobAdAgentOnFailedToReceiveAd;
			AdmobAdAgent.OnFailedToReceiveAdInterstitial += HandleAdmobAdAgentOnFailedToReceiveAdInterstitial;
			AdmobAdAgent.OnDismissScreenInterstitial += HandleAdmobAdAgentOnDismissScreenInterstitial;
			AdmobAdAgent.OnReceiveAdInterstitial += HandleAdmobAdAgentOnReceiveAdInterstitial;
			AdmobAdAgent.OnPresentScreenInterstitial += HandleOnPresentScreenInterstitial;
			AdmobAdAgent.OnLeaveApplicationInterstitial += HandleOnLeaveApplicationInterstitial;
			
			AdmobAdAgent.OnAdShown += HandleAdmobAdAgentOnAdShown;
			AdmobAdAgent.OnReceiveAd += HandleAdmobAdAgentOnReceiveAd;
			// Loads a top banner without asking for it to be shown, so a later showAdvert can
			// reposition and show it without reloading.
			showAdvert(true, false);
		}
	}
	
	/// <summary>
	/// Clears the flag that showInterstitialIfReady sets when it starts an interstitial.
	/// </summary>
	private static void HandleOnLeaveApplicationInterstitial ()
	{
		wait_for_interstitial = false;
	}

	private static void HandleOnPresentScreenInterstitial ()
	{
		interstitialReady = false;
	}

	private static void HandleAdmobAdAgentOnReceiveAd ()
	{
		quickDebug("is ready");
		_bannerIsReady = true;
	}

	/// <summary>
	/// adShouldShow is false after hideAdvert or a hidden load, so a banner that finishes appearing
	/// then is hidden at once instead of counted as showing.
	/// </summary>
	private static void HandleAdmobAdAgentOnAdShown ()
	{
		quickDebug("onshown");
		if(!adShouldShow){
			hideAdvert();
		}else{
			quickDebug("is showing");
			_bannerIsShowing = true;
		}
	}
	
	private static void HandleAdmobAdAgentOnReceiveAdInterstitial ()
	{
		interstitialReady = true;
		interstitialLoading = false;
	}

	private static void HandleAdmobAdAgentOnFailedToReceiveAdInterstitial (string err){
		Debug.LogWarning("Failed to recieve Interstitial Ad: Error: " + err);
		if(GoogleAnalytics.Instance != null){
			GoogleAnalytics.Instance.LogEvent("Error ","Failed to recieve AdMob Interstitial: " + err);	
		}
		interstitialReady = false;
		interstitialLoading = false;
	}

	private static void HandleAdmobAdAgentOnFailedToReceiveAd (string err)
	{
		_bannerIsReady = false;
		Debug.LogWarning("Failed to recieve Banner Ad: Error: " + err);
		if(GoogleAnalytics.Instance != null){
			GoogleAnalytics.Instance.LogEvent("Error","Failed to recieve AdMob Banner: " + err);	
		}
	}
	
	/// <summary>
	/// Closing an interstitial starts loading the next one through the load branch of
	/// showInterstitial.
	/// </summary>
	private static void HandleAdmobAdAgentOnDismissScreenInterstitial(){
		showInterstitial(true);
	}
	
	//** ADMOB INTERSTITIAL
	public static void showInterstitialIfReady(){
		// wait_for_interstitial is set only when an ad is actually about to be shown.
		if(interstitialReady){
			wait_for_interstitial = true;
			showInterstitial(false);
		}else{
			wait_for_interstitial = false;	
		}
	}
	
	/// <summary>
	/// hide selects loading (true) or showing (false); the load branch runs only when nothing is
	/// loading or ready, so repeated calls start a single request.
	/// </summary>
	public static void showInterstitial(bool hide = false){
		if(hide){	//Load
			if(interstitialLoading == false && interstitialReady == false){
				interstitialLoading = true;
				AdmobAd.Instance().LoadInterstitialAd(hide);
			}
		}else{	//Show
			// Both flags are cleared before the call, so the next show request falls through to a
			// fresh load.
			if(interstitialReady){
				interstitialReady = false;
				interstitialLoading = false;
				AdmobAd.Instance().ShowInterstitialAd();
			}else{
				// Show requested with nothing available: start a load, and a later call can show
				// it.
				if(interstitialLoading == false && interstitialReady == false){
					showInterstitial(true);
				}
			}
		}
	}
	
	//** ADMOB BANNER
	static int getScreenSize(){
		return GameManager.getScreenSize();
	}
	
	/// <summary>
	/// top picks the centred top or bottom layout; doShow false loads or moves the banner while
	/// keeping it hidden.
	/// </summary>
	public static void showAdvert(bool top = true, bool doShow = true){
		if(willAdvertShow){
			lastWasTop = top;
			hasLoadedOne = true;
			// Only a loaded normal-size banner is moved; a large banner or a missing one is loaded
			// again.
			if(lastWasBig == false && bannerIsReady == true){
				if (top) {
					AdHandler.quickDebug("Loading top ad...");
					AdmobAd.Instance().RepositionBannerAd(AdmobAd.AdLayout.Top_Centered);
				} else {
					AdHandler.quickDebug("Loading bottom ad...");
					AdmobAd.Instance().RepositionBannerAd(AdmobAd.AdLayout.Bottom_Centered);
				}	
			}else{
				// Ready stays false until OnReceiveAd fires, so the show step below skips
				// ShowBannerAd after a fresh load.
				_bannerIsReady = false;
				if(top){
					AdHandler.quickDebug("Loading top ad...");
					// The banner type is enum value 3 when getScreenSize() exceeds 1, otherwise 1.
					AdmobAd.Instance().LoadBannerAd((AdmobAd.BannerAdType)(getScreenSize() > 1 ? 3 : 1), AdmobAd.AdLayout.Top_Centered, !doShow);
				}else{
					AdHandler.quickDebug("Loading bottom ad...");
					AdmobAd.Instance().LoadBannerAd((AdmobAd.BannerAdType)(getScreenSize() > 1 ? 3 : 1), AdmobAd.AdLayout.Bottom_Centered, !doShow);
				}
			}
			// Cleared after the check above, so a large banner is replaced by a loaded normal one
			// rather than moved.
			lastWasBig = false;
			
			// Stored before showing so HandleAdmobAdAgentOnAdShown can tell a wanted banner from
			// an unwanted one.
			adShouldShow = doShow;
			if(doShow){
				AdHandler.quickDebug("Showing Banner Ad");
				// Reached with ready true only when an existing normal banner was repositioned
				// above.
				if(_bannerIsReady){
					AdHandler.quickDebug("Nope it's not ready");
					AdmobAd.Instance().ShowBannerAd();
				}
			}
		}
	}
	
	/// <summary>
	/// Clearing adShouldShow also makes any later OnAdShown hide the banner again.
	/// </summary>
	public static void hideAdvert(){
		AdHandler.quickDebug("Hiding banner ad.");
		AdmobAd.Instance().HideBannerAd();
		adShouldShow = false;
		_bannerIsShowing = false;
	}
	
	/// <summary>
	/// Destroys the banner, resets every banner flag, then preloads a hidden top banner as init
	/// does.
	/// </summary>
	public static void destroyAdvertAndPreload(){
		AdHandler.quickDebug("Destroy Banner ad");
		if(willAdvertShow){
			AdmobAd.Instance().DestroyBannerAd();
			adShouldShow = false;
			_bannerIsShowing = false;
			_bannerIsReady = false;
			showAdvert(true, false);
		}
	}
	
	/// <summary>
	/// Loads a medium-rectangle banner at the middle-left layout; setting lastWasBig makes the next
	/// showAdvert load a normal banner again instead of moving this one.
	/// </summary>
	public static void showLargeBanner(float inOffset, bool doShow = true){
		if(willAdvertShow){
			// A large banner that is already loaded is kept and only shown or moved.
			if(lastWasBig && _bannerIsReady){
				//Not reloading.	
			}else{
				lastWasBig = true;
				_bannerIsReady = false;
				AdmobAd.Instance().LoadBannerAd(AdmobAd.BannerAdType.Tablets_IAB_MRect_300x250, AdmobAd.AdLayout.Middle_Left, !doShow);
			}
			adShouldShow = doShow;
			if(doShow){
				if(bannerIsReady){
					AdmobAd.Instance().ShowBannerAd();
					AdHandler.quickDebug("Showing large ad");
				}
				// The offset is floored to an int and passed as the first offset, with 0 as the
				// second.
				AdmobAd.Instance().RepositionBannerAd(AdmobAd.AdLayout.Middle_Left, Mathf.FloorToInt(inOffset), 0);
			}
		}
	}
	
	public static bool willAdvertShow{
		get{
			return true;
		}
	}
	
	public static void quickDebug(string inString){
	}
}
