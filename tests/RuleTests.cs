/*
 * Unit tests check the game's scoring, ad, camera, screen-size, time-format and scene-loading
 * rules against live singletons and static flags. Each test sets state, advances simulated time
 * with Frames or Engine.Frame, and then asserts on fields or on captured log Output through Count
 * and Contains.
 */
using UnityEngine;
using Xunit;

// The rules, branches and error paths the jobs rest on.
public class RuleTests : GameTest {

	[Fact]
	public void StuntRewardsFollowTheTableTimesTheComboCount(){
		Bonus_Handler bonus = Bonus_Handler.Instance;
		// Each row gives the stunt passed to stuntRegister, its time argument, the expected score
		// gain and the expected label; the second ring pays 700 against 600 for the first.
		var table = new (string stunt, float time, int reward, string name)[] {
			("left 2 wheels", 0.5f, 500, "2 Wheeler (left)"), ("right 2 wheels", 0.5f, 500, "2 Wheeler (right)"),
			("drift", 1, 210, "Drift"), ("jump", 1, 350, "Jump"), ("backflip", 0, 350, "Backflip"),
			("frontflip", 0, 350, "Frontflip"), ("right roll", 0, 250, "Barrel roll (right)"),
			("left roll", 0, 250, "Barrel roll (left)"), ("roadblock", 0, 300, "Roadblock smash"),
			("crates", 0, 300, "Crate smash"), ("wheelie", 1, 0, "Unknown"),
			("ring", 0, 600, "Ring collected (1 out of 8)"), ("ring", 0, 700, "Ring collected (2 out of 8)"),
		};
		// Each stunt is submitted on its own, so no combo label appears and the score gain equals
		// the row's reward.
		foreach(var row in table){
			int before = Game.score;
			bonus.stuntRegister(row.stunt, row.time);
			Assert.Equal(row.name, bonus.bonusText.text);
			Assert.Equal("", bonus.bonusCombo.text);
			bonus.submitComboScore();
			Assert.Equal(row.reward, Game.score - before);
		}
		Assert.True(RingHint_Handler.Instance.hintLabel.enabled);

		int start = Game.score;
		// Four stunts make one combo; the label keeps only the last three names.
		bonus.stuntRegister("backflip", 0);
		bonus.stuntRegister("frontflip", 0);
		bonus.stuntRegister("right roll", 0);
		bonus.stuntRegister("left roll", 0);
		Assert.Equal("Frontflip + Barrel roll (right) + Barrel roll (left)", bonus.bonusText.text);
		Assert.Equal("Combo (x4)", bonus.bonusCombo.text);
		bonus.submitComboScore();
		bonus.submitComboScore();
		// Each reward is multiplied by its place in the combo: 350×1 + 350×2 + 250×3 + 250×4 =
		// 2800. The second submit must add nothing.
		Assert.Equal(350 + 700 + 750 + 1000, Game.score - start);
	}

	[Fact]
	public void PeriodicInterstitialNeedsEveryCondition(){
		GameManager.interstitialDisplayTime = 5;
		Game.interstitialPending = false;
		Game.playerInGame = true;
		Game.allowInterstitials = true;
		// While the controls prefab is displayed, no interstitial becomes pending.
		Game.displayPrefab(Game.Controls_Prefab);
		Frames(0.1f);
		Assert.False(Game.interstitialPending);
		Game.removeLastPrefab();
		Game.allowInterstitials = false;
		Frames(0.1f);
		Assert.False(Game.interstitialPending);
		Game.allowInterstitials = true;
		AdHandler.interstitialReady = false;
		Frames(0.1f);
		Assert.False(Game.interstitialPending);
		AdHandler.interstitialReady = true;
		// With every condition true, one frame is enough to set the flag.
		Engine.Frame();
		Assert.True(Game.interstitialPending);
		// The pending flag clears within 2.1 seconds and is still clear a second later.
		Frames(2.1f);
		Assert.False(Game.interstitialPending);
		Frames(1);
		Assert.False(Game.interstitialPending);
	}

	[Fact]
	public void LargeBannerIsReusedAndALateShownBannerHidden(){
		// Two calls should create the large banner only once.
		AdHandler.showLargeBanner(10);
		AdHandler.showLargeBanner(20, false);
		Assert.Equal(1, Count("Tablets_IAB_MRect_300x250"));
		AdHandler.hideAdvert();
		// A banner shown after hideAdvert is hidden again, which gives two HideBannerAd lines.
		AdmobAd.Instance().ShowBannerAd();
		Assert.False(AdHandler.bannerIsShowing);
		Assert.Equal(2, Count("AdMob: HideBannerAd"));

		int shown = Count("AdMob: ShowBannerAd");
		// A load error leaves the banner not ready, logs a URL-encoded analytics event and shows
		// nothing.
		AdmobAd.error = "no fill";
		AdHandler.showAdvert(true, true);
		Assert.False(AdHandler.bannerIsReady);
		Assert.Contains("&ea=Failed+to+recieve+AdMob+Banner%3A+no+fill&", Output);
		Assert.Equal(shown, Count("AdMob: ShowBannerAd"));
	}

	[Fact]
	public void FailedInterstitialClearsBothFlags(){
		// A failed load clears both the ready and loading flags; a retry then does not start
		// waiting.
		AdmobAd.error = "timeout";
		AdHandler.showInterstitialIfReady();
		Assert.False(AdHandler.interstitialReady);
		Assert.False(AdHandler.interstitialLoading);
		Assert.Contains("&ea=Failed+to+recieve+AdMob+Interstitial%3A+timeout&", Output);
		AdHandler.showInterstitialIfReady();
		Assert.False(AdHandler.wait_for_interstitial);
		AdmobAd.error = "";
		AdHandler.showInterstitial(false);
		Assert.True(AdHandler.interstitialReady);
		Assert.Equal(1, Count("AdMob: ShowInterstitialAd"));
	}

	[Fact]
	public void FloorLayersFollowTheCameraHeightAndStairs(){
		Camera camera = CamEffects.currentCamera;
		PlayDrift();
		// Each tuple is camera height, stairs flag, and whether layers 8 and 9 are visible. At 100
		// only layer 8 is drawn, at 80 both are, stairs at 100 force both, and at 20 only layer 9
		// is drawn.
		foreach(var (y, stairs, upper, lower) in new[] { (100f, false, true, false), (80f, false, true, true), (100f, true, true, true), (20f, false, false, true) }){
			camera.transform.position = new Vector3(90, y, -200);
			Motorcycle_Controller.staticInStairs = stairs;
			Engine.Frame();
			Assert.Equal(upper, (camera.cullingMask & 1 << 8) != 0);
			Assert.Equal(lower, (camera.cullingMask & 1 << 9) != 0);
		}
	}

	[Fact]
	public void ScreenSizeThresholdsScaleWithDensity(){
		// At dpi 0 the cut is between 737 and 738. At dpi 320, 1476 (2×738) is still large and 955
		// is small.
		Screen.dpi = 0;
		Screen.width = 738;
		Assert.Equal(2, GameManager.getScreenSize());
		Screen.width = 737;
		Assert.Equal(1, GameManager.getScreenSize());
		Screen.dpi = 320;
		Screen.width = 1476;
		Assert.Equal(2, GameManager.getScreenSize());
		Screen.width = 955;
		Assert.Equal(1, GameManager.getScreenSize());
		Assert.Contains("Screen too small!", Output);
	}

	[Fact]
	public void FormatTimeKeepsOneZeroBeforeThePoint(){
		// One decimal with rounding, so 0.05 gives "0.0" and 0.96 gives "1.0".
		Assert.Equal("0.0", CountdownText.formatTime(0));
		Assert.Equal("0.0", CountdownText.formatTime(0.05f));
		Assert.Equal("0.5", CountdownText.formatTime(0.5f));
		Assert.Equal("1.0", CountdownText.formatTime(0.96f));
		Assert.Equal("2.0", CountdownText.formatTime(2));
		Assert.Equal("3.4", CountdownText.formatTime(3.42f));
	}

	[Fact]
	public void StuntLevelEmptyNameAndHealthOff(){
		// An empty scene name loads nothing, shows no screens and logs an error.
		Game.loadScene("");
		Assert.Empty(Screens());
		Frames(0.1f);
		Assert.Null(Application.loadedLevelName);
		Assert.Contains("Attempted to load invalid scene! ()", Output);

		Game.healthEnabled = false;
		Screen_Manager.Instance.Screen_MainGame(true);
		Frames(0.1f);
		Assert.Equal("scene_TheCrazy", Application.loadedLevelName);
		Assert.Contains("&ea=Stunt+Game&", Output);
		Assert.Equal(new[] { "Controls_Prefab" }, Screens());
		// With health off, sending zero health leaves the stunt scene loaded.
		c_tracker.Instance.sendHealth(0);
		Frames(0.1f);
		Assert.Equal("scene_TheCrazy", Application.loadedLevelName);
	}
}
