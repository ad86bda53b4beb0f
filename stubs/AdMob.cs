// Stand-in for the AdMob ad plug-in: an ad service, not rebuilt. Each call prints what was asked
// and raises the events the plug-in would; no ad is fetched or shown.
using System;
using UnityEngine;

public class AdmobAd {
	public enum AdLayout { Top_Centered, Bottom_Centered, Middle_Left }
	public enum BannerAdType { Phone_Banner = 1, Tablet_Banner = 3, Tablets_IAB_MRect_300x250 = 4 }

	// Empty unless a caller sets it; otherwise loads fail with this text.
	public static string error = "";
	static AdmobAd instance;

	public static AdmobAd Instance(){
		return instance ?? (instance = new AdmobAd());
	}

	static void Say(string line){
		Debug.Log("AdMob: " + line);
	}

	public void LoadBannerAd(BannerAdType type, AdLayout layout, bool hide){
		Say("LoadBannerAd " + type + " at " + layout + (hide ? " hidden" : " shown"));
		AdmobAdAgent.Loaded(false, error);
	}

	public void RepositionBannerAd(AdLayout layout, int x = 0, int y = 0){
		Say("RepositionBannerAd " + layout + " " + x + "," + y);
	}

	public void ShowBannerAd(){
		Say("ShowBannerAd");
		AdmobAdAgent.Shown(false);
	}

	public void HideBannerAd(){
		Say("HideBannerAd");
	}

	public void DestroyBannerAd(){
		Say("DestroyBannerAd");
	}

	public void LoadInterstitialAd(bool hide){
		Say("LoadInterstitialAd" + (hide ? " hidden" : " shown"));
		AdmobAdAgent.Loaded(true, error);
	}

	public void ShowInterstitialAd(){
		Say("ShowInterstitialAd");
		AdmobAdAgent.Shown(true);
	}
}

public static class AdmobAdAgent {
	public static event Action OnReceiveAd, OnAdShown, OnReceiveAdInterstitial, OnPresentScreenInterstitial, OnDismissScreenInterstitial, OnLeaveApplicationInterstitial;
	public static event Action<string> OnFailedToReceiveAd, OnFailedToReceiveAdInterstitial;

	internal static void Loaded(bool interstitial, string error){
		if(!string.IsNullOrEmpty(error)){
			(interstitial ? OnFailedToReceiveAdInterstitial : OnFailedToReceiveAd)?.Invoke(error);
		}else{
			(interstitial ? OnReceiveAdInterstitial : OnReceiveAd)?.Invoke();
		}
	}

	internal static void Shown(bool interstitial){
		if(interstitial){
			OnPresentScreenInterstitial?.Invoke();
			OnDismissScreenInterstitial?.Invoke();
		}else{
			OnAdShown?.Invoke();
		}
	}
}
