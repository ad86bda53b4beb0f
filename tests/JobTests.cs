/*
 * Checks the game's jobs end to end, each test starting from the example scene the base class
 * builds, already past the start-up ad wait with the main menu up. A test calls the same public
 * methods a button, the vehicle or the engine would, then runs game time with Frames or
 * Engine.Frame. Results are read from the screens under UIContain, the game's fields, PlayerPrefs
 * and the captured console output, where AdmobAd and WWW print each call. Frames counts game
 * seconds in 0.02 s frames, so a check placed after a wait holds only once the game's own timers
 * have run out.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// One test for each job in JOBS.md, through the game's own code in the example's scene.
public class JobTests : GameTest {

	[Fact]
	public void StartUpCountsThePlayWaitsForTheAdAndShowsTheMainMenu(){
		// The constructor's Restart ran one start on a fresh PlayerPrefs file, so the play count
		// is 1 and the vehicle and colour are the first-run values.
		Assert.Equal(1, Game.getIntData("totalplays"));
		Assert.Contains("This is your 1 play!", Output);
		Assert.Equal(1, Game.selectedVehicle);
		Assert.Equal("red", Game.selectedColour);
		Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
		// Start-up loads the banner hidden, yet by the time the menu is up bannerIsShowing is
		// true.
		Assert.Contains("AdMob: LoadBannerAd Phone_Banner at Top_Centered hidden", Output);
		Assert.Contains("AdMob: LoadInterstitialAd", Output);
		Assert.Equal(new[] { "MainMenu_Prefab" }, Screens());
		Assert.True(AdHandler.bannerIsShowing);
		// The menu screen is logged through LogScreen, so it appears in the printed request as
		// category Screen.
		Assert.Contains("&ec=Screen&ea=Menu&", Output);

		// A second GameManager must not take over: after one frame it tests false through the
		// Object bool operator, and neither the play count nor the screen stack has changed.
		GameManager second = new GameObject("Second").AddComponent<GameManager>();
		Engine.Frame();
		Assert.False(second);
		Assert.Equal(1, Game.getIntData("totalplays"));
		Assert.Single(Screens());

		// Restart keeps the saved file but builds a new scene, so the loading screen is back until
		// adWaitTime has passed again.
		Restart();
		Assert.Equal(new[] { "Loading_Prefab" }, Screens());
		Frames(Game.adWaitTime + 0.1f);
		Assert.Equal(new[] { "MainMenu_Prefab" }, Screens());
	}

	[Fact]
	public void PlayingALevelSpawnsTheVehicleAndShowsTheControls(){
		// The score gained before the level must be back at 0 once the level loads.
		Game.increaseScore(50);
		Screen_Manager.Instance.Screen_MainGame(false);
		Assert.True(Game.playerInGame);
		// Screen_MainGame shows the loading screen at once; the level, the vehicle and the
		// controls come only during the following 0.1 s.
		Assert.Equal(new[] { "Loading_Prefab" }, Screens());
		Frames(0.1f);
		Assert.Equal("scene_TheCity", Application.loadedLevelName);
		Assert.Contains("&ea=Drift+Game&", Output);
		Assert.Equal(0, Game.score);
		// With selectedVehicle 1 the clone is of Vehicle0, and Instantiate remaps body, which
		// pointed at the prefab, to the clone itself.
		Assert.Equal("Vehicle0(Clone)", Motorcycle_Controller.self.gameObject.name);
		Assert.Same(Motorcycle_Controller.self.gameObject, Motorcycle_Controller.self.body);
		Assert.Equal(new[] { "Controls_Prefab" }, Screens());
	}

	[Fact]
	public void ControlsScreenSavesTheVehicleAndSpawnsAI(){
		// The traffic clone checked below needs a prefab here, as BuildScene sets only the _Prefab
		// fields.
		Game.AI_Vehicles = GameObject.CreatePrefab("Traffic");
		// StartCoroutine steps the coroutine to its first yield at once, so the checks below see
		// its work without any frame.
		Game.StartCoroutine(Game.loadingCompleteDialogs("TheCityControls"));
		Assert.Equal(1, Game.getIntData("selectedVehicle"));
		Assert.Contains("&ec=Selected+Vehicle&ea=Vehicle+ID%3A+1&", Output);
		// The count covers all output since the constructor; the second call at width 540 must not
		// add to it.
		Assert.Equal(2, Count("AdMob: ShowBannerAd"));
		Assert.Equal(new[] { "Controls_Prefab" }, Screens());
		Assert.NotNull(GameObject.Find("Traffic(Clone)"));

		// At width 540 the call logs a banner overlap of 80 pixels instead of showing the banner.
		Screen.width = 540;
		Game.StartCoroutine(Game.loadingCompleteDialogs("TheCityControls"));
		Assert.Contains("&ec=Banner+overlap&ea=Device+width+was+540+meaning+80+pixels", Output);
		Assert.Equal(2, Count("AdMob: ShowBannerAd"));
	}

	[Fact]
	public void VehicleSelectTakesIdsUpToTheVehicleCount(){
		// With vehicle select on, the level opens the selection screen and no vehicle is spawned
		// yet.
		Game.useVehicleSelect = true;
		PlayDrift();
		Assert.Equal(new[] { "VehicleSel_Prefab" }, Screens());
		Assert.Null(Motorcycle_Controller.self);

		// With two vehicles in availableVehicles, 3 is out of range and leaves the choice at 2.
		Game.selectVehicle(2);
		Game.selectVehicle(3);
		Assert.Equal(2, Game.selectedVehicle);
		Game.selectColour("blue");
		Assert.Equal("blue", Game.selectedColour);
		// The clone's Start, which sets Motorcycle_Controller.self, runs only on the next frame,
		// hence the Engine.Frame.
		Game.spawnVehicle(1);
		Engine.Frame();
		Assert.Equal("Vehicle1(Clone)", Motorcycle_Controller.self.gameObject.name);
		// Leaving the selection shows the controls and saves the chosen id, 2, though Vehicle1 was
		// the one spawned.
		Game.exitVehicleSelect();
		Assert.Equal(new[] { "Controls_Prefab" }, Screens());
		Assert.Equal(2, Game.getIntData("selectedVehicle"));
	}

	[Fact]
	public void AutoLoadUsesEachFlagOnce(){
		// One frame uses only the drift flag, clearing it and cachedVehicleID and marking a level
		// as selected, while the stunt flag waits.
		GameManager.cachedVehicleID = 1;
		GameManager.autoLoadDrift = true;
		GameManager.autoLoadStunt = true;
		Engine.Frame();
		Assert.False(GameManager.autoLoadDrift);
		Assert.True(GameManager.autoLoadStunt);
		Assert.True(IntroClick.levelWasSelected);
		Assert.Equal(0, GameManager.cachedVehicleID);
		// Within the next 0.1 s the stunt flag is used too, so the drift level loads first and the
		// stunt level is the last one loaded.
		Frames(0.1f);
		Assert.False(GameManager.autoLoadStunt);
		Assert.Contains("Level loaded: scene_TheCity", Output);
		Assert.Equal("scene_TheCrazy", Application.loadedLevelName);
	}

	[Fact]
	public void NoHealthEndsTheLevel(){
		PlayDrift();
		// Health goes from c_tracker by SendMessage to the stored HUD object; 10 keeps the level
		// running, 0 ends it.
		c_tracker.Instance.sendHealth(10);
		Frames(0.1f);
		Assert.Equal("scene_TheCity", Application.loadedLevelName);
		c_tracker.Instance.sendHealth(0);
		Frames(0.1f);
		Assert.Equal("scene_LevelEnd", Application.loadedLevelName);
		// The level-end scene shows the loading screen first, and within 3 s only the level-end
		// screen remains.
		Assert.Contains("Loading_Prefab", Screens());
		Frames(3);
		Assert.Equal(new[] { "LevelEnd_Prefab" }, Screens());
		Assert.Contains("&ea=Level+End&", Output);
		Assert.True(AdHandler.bannerIsShowing);
	}

	[Fact]
	public void RetryWaitsForTheAdThenLoadsDriftAgain(){
		// loadedLevelName starts null because the base class resets the engine's statics; retry
		// loads nothing for 1.5 s, then the drift level and its controls by 2.5 s.
		Game.StartCoroutine(Game.loadingCompleteDialogs("RetryLevel"));
		Assert.Equal(new[] { "Loading_Prefab" }, Screens());
		Frames(1.5f);
		Assert.Null(Application.loadedLevelName);
		Frames(1);
		Assert.Equal("scene_TheCity", Application.loadedLevelName);
		Assert.Equal(new[] { "Controls_Prefab" }, Screens());
	}

	[Fact]
	public void InterstitialsInPlayShowAnOverlayFirstThenACountdown(){
		// In game with interstitials allowed and a 5 s display time, the first frame marks an ad
		// pending and lays the LoadingAd overlay over the menu.
		Game.playerInGame = true;
		Game.allowInterstitials = true;
		GameManager.interstitialDisplayTime = 5;
		Engine.Frame();
		Assert.True(Game.interstitialPending);
		Assert.Equal(new[] { "MainMenu_Prefab", "LoadingAd_Prefab" }, Screens());
		// About 2 s later the ad is shown once, the overlay is gone and nothing is pending.
		Frames(2.1f);
		Assert.Equal(1, Count("AdMob: ShowInterstitialAd"));
		Assert.False(Game.interstitialPending);
		Assert.Equal(new[] { "MainMenu_Prefab" }, Screens());

		// The next ad is pending with no overlay, only the countdown label reading between 3 and 4
		// seconds, and is shown within 4 s.
		Frames(3.5f);
		Assert.True(Game.interstitialPending);
		Assert.Equal(new[] { "MainMenu_Prefab" }, Screens());
		Assert.StartsWith("Loading Ad: 3.", CountdownText.self.theLabel.text);
		Frames(4);
		Assert.Equal(2, Count("AdMob: ShowInterstitialAd"));
		Assert.False(Game.interstitialPending);
	}

	[Fact]
	public void UIStackRemovesTheNewestFirst(){
		// Each displayed screen goes under UIContain above the menu; showing the controls sets
		// isControlSelectVisible.
		Game.displayPrefab(Game.Radio_Prefab);
		Game.isRadioOpen = true;
		Game.displayPrefab(Game.Controls_Prefab);
		Assert.True(Game.isControlSelectVisible);
		Assert.Equal(new[] { "MainMenu_Prefab", "Radio_Prefab", "Controls_Prefab" }, Screens());
		Assert.Equal(Game.UIContain.transform, GameObject.Find("Radio_Prefab(Clone)").transform.parent);

		// Removing the newest screen takes off only Controls but clears both flags, while Radio
		// stays in the stack.
		Game.removeLastPrefab();
		Assert.False(Game.isControlSelectVisible);
		Assert.False(Game.isRadioOpen);
		Assert.Equal(new[] { "MainMenu_Prefab", "Radio_Prefab" }, Screens());
		Game.removeAllPrefabs();
		Assert.Empty(Screens());
		// On an empty stack removal only prints a message.
		Game.removeLastPrefab();
		Assert.Contains("Attempted to remove last prefab but no UI prefabs were in the scene!", Output);
	}

	[Fact]
	public void SavedDataSurvivesARestart(){
		// Restart sets PlayerPrefs' cache back to null, so it is read again from the file saveData
		// wrote while best was 5; the later 6 is lost.
		Game.setIntData("best", 5);
		Game.setStringData("name", "ace");
		Game.setIntData("selectedVehicle", 2);
		Game.setStringData("selectedColour", "blue");
		Game.saveData();
		Game.setIntData("best", 6);
		Restart();
		Assert.Equal(5, Game.getIntData("best"));
		Assert.Equal("ace", Game.getStringData("name"));
		// Missing keys read as 0 and as the empty string.
		Assert.Equal(0, Game.getIntData("missing"));
		Assert.Equal("", Game.getStringData("missing"));
		// The restart counts a second play, and the saved vehicle and colour replace the first-run
		// values.
		Assert.Equal(2, Game.getIntData("totalplays"));
		Assert.Equal(2, Game.selectedVehicle);
		Assert.Equal("blue", Game.selectedColour);
	}

	[Fact]
	public void ScoreAddsUp(){
		// Score_Handler only forwards, and a negative amount subtracts: 30 - 5 = 25.
		Score_Handler.Instance.increaseScore(30);
		Game.increaseScore(-5);
		Assert.Equal(25, Game.score);
	}

	[Fact]
	public void ScreenSizeClassPicksTheBannerType(){
		// Width 1280 gives size class 1 and 1500 gives 2, after which a new banner load asks for
		// the tablet banner.
		Assert.Equal(1, GameManager.getScreenSize());
		Screen.width = 1500;
		Assert.Equal(2, GameManager.getScreenSize());
		AdHandler.destroyAdvertAndPreload();
		Assert.Contains("AdMob: LoadBannerAd Tablet_Banner at Top_Centered hidden", Output);
	}

	[Fact]
	public void BannerIsMovedShownAndReplaced(){
		AdHandler.showAdvert(false, true);
		Assert.Contains("AdMob: RepositionBannerAd Bottom_Centered", Output);
		// 100.7 gives x 100, so the fraction is dropped rather than rounded, with y 0.
		AdHandler.showLargeBanner(100.7f);
		Assert.Contains("AdMob: LoadBannerAd Tablets_IAB_MRect_300x250 at Middle_Left shown", Output);
		Assert.Contains("AdMob: RepositionBannerAd Middle_Left 100,0", Output);
		// Going back to the normal banner loads a new Phone banner, shown.
		AdHandler.showAdvert(true, true);
		Assert.Contains("AdMob: LoadBannerAd Phone_Banner at Top_Centered shown", Output);
		Assert.True(AdHandler.bannerIsShowing);

		// Destroying preloads a hidden banner, ready but not showing; with start-up's load that
		// makes two hidden Phone loads.
		AdHandler.destroyAdvertAndPreload();
		Assert.Contains("AdMob: DestroyBannerAd", Output);
		Assert.False(AdHandler.bannerIsShowing);
		Assert.True(AdHandler.bannerIsReady);
		Assert.Equal(2, Count("AdMob: LoadBannerAd Phone_Banner at Top_Centered hidden"));
	}

	[Fact]
	public void InterstitialLoadsOnceShowsOnceAndLoadsTheNext(){
		// The first call only loads; showing then loads the next at once, giving two loads, one
		// show and a ready ad.
		AdHandler.showInterstitial(true);
		Assert.Equal(1, Count("AdMob: LoadInterstitialAd"));
		AdHandler.showInterstitialIfReady();
		Assert.True(AdHandler.wait_for_interstitial);
		Assert.Equal(1, Count("AdMob: ShowInterstitialAd"));
		Assert.Equal(2, Count("AdMob: LoadInterstitialAd"));
		Assert.True(AdHandler.interstitialReady);
	}

	[Fact]
	public void StuntsMakeACombo(){
		Bonus_Handler bonus = Bonus_Handler.Instance;
		// Two stunts in a row join into one combo that names both, with a count of 2.
		c_tracker.Instance.sendStunt("drift", 1.5f);
		c_tracker.Instance.sendStunt("left 2 wheels", 0.5f);
		Assert.Equal("Drift + 2 Wheeler (left)", bonus.bonusText.text);
		Assert.Equal("Combo (x2)", bonus.bonusCombo.text);
		// After 1 s the number is still counting up below 1315; the total reaches the score only
		// between 8.9 and 9.1 s, when all three labels are cleared.
		Frames(1);
		Assert.InRange(int.Parse(bonus.bonusNumber.text), 1, 1314);
		Frames(7.9f);
		Assert.Equal(0, Game.score);
		Frames(0.2f);
		Assert.Equal(1315, Game.score);
		Assert.Equal("", bonus.bonusNumber.text + bonus.bonusText.text + bonus.bonusCombo.text);
	}

	[Fact]
	public void BillboardsNearTheVehicleFaceTheCamera(){
		Transform near = GameObject.Find("NearBillboard").transform;
		Transform far = GameObject.Find("FarBillboard").transform;
		// Both billboards register at start, and the near one is scaled to 0.8.
		Assert.Equal(0.8f, near.localScale.x, 4);
		Assert.Equal(2, Billboarder.billboarderList.Count);
		// Before play no billboard turns, so forward keeps its initial z of 1.
		Engine.Frame();
		Assert.Equal(1, near.forward.z);
		// In game the near billboard's forward is LookAt's unit vector toward the camera, while
		// the far one stays unturned.
		PlayDrift();
		Vector3 toCamera = CamEffects.currentCamera.transform.position - near.position;
		Assert.Equal(toCamera.x / toCamera.magnitude, near.forward.x, 4);
		Assert.Equal(toCamera.z / toCamera.magnitude, near.forward.z, 4);
		Assert.Equal(1, far.forward.z);
	}

	[Fact]
	public void CameraWidensWhileBoosting(){
		Camera camera = CamEffects.currentCamera;
		// CamEffects and Billboarder share the one scene camera.
		Assert.Same(camera, Billboarder.currentCamera);
		PlayDrift();
		// A positive boostTime widens the view toward 80 over 3 s, 0 brings it back toward 60, and
		// out of game it is exactly 60.
		Motorcycle_Controller.self.boostTime = 1;
		Frames(3);
		Assert.InRange(camera.fieldOfView, 77, 80);
		Motorcycle_Controller.self.boostTime = 0;
		Frames(3);
		Assert.InRange(camera.fieldOfView, 60, 63);
		Game.playerInGame = false;
		Engine.Frame();
		Assert.Equal(60, camera.fieldOfView);
		// Layer 8 is bases and 9 is bases_Lower by NameToLayer, so the camera hides the first and
		// draws the second.
		Assert.Equal(0, camera.cullingMask & 1 << 8);
		Assert.NotEqual(0, camera.cullingMask & 1 << 9);
		CamEffects.setDrawDistance(true);
		Assert.Equal(1, PlayerPrefs.GetInt("draw_distance"));
	}

	[Fact]
	public void AdCountdownCountsDownThenHides(){
		UILabel label = CountdownText.self.theLabel;
		// The label stays hidden until a countdown starts, shows the time left with one decimal,
		// and hides once past 0.
		Assert.False(label.enabled);
		CountdownText.startCountdown(1);
		Frames(0.5f);
		Assert.True(label.enabled);
		Assert.Equal("Loading Ad: 0.5", label.text);
		Frames(0.5f);
		Assert.Equal("Loading Ad: 0.0", label.text);
		Frames(0.1f);
		Assert.False(label.enabled);

		// A countdown started with no label must not throw, and it never turns the label on even
		// after the label is put back.
		CountdownText.self.theLabel = null;
		CountdownText.startCountdown(3);
		CountdownText.self.theLabel = label;
		Frames(0.5f);
		Assert.False(label.enabled);
	}

	[Fact]
	public void AnalyticsSendsOneCollectRequest(){
		// Each event prints one collect request; category and action are form-encoded, so the
		// space becomes + and & becomes %26, while screen size, language, bundle id and version
		// come from BuildScene.
		GoogleAnalytics.Instance.LogEvent("Cat A", "x&y");
		Assert.Contains("WWW request: http://www.google-analytics.com/collect?v=1&ul=english&t=event&sr=1280x720&an=com.example.drift&tid=UA-00000000-0&aid=com.example.drift&cid=&_u=.sB&av=1.0&_v=ma1b3&ec=Cat+A&ea=x%26y&ev=0&el=&qt=2500&z=185", Output);
		GoogleAnalytics.Instance.LogScreen("Garage");
		Assert.Contains("&ec=Screen&ea=Garage&", Output);
		// An error becomes an exception request with its text encoded and true sent as exf=1.
		new IAS_Analytics().LogError("bad / thing", true);
		Assert.Contains("WWW request: http://www.google-analytics.com/collect?v=1&ul=english&t=exception&sr=1280x720&an=com.example.drift&tid=UA-00000000-0&aid=com.example.drift&cid=&_u=.sB&av=1.0&_v=ma1b3&exd=bad+%2F+thing&exf=1&qt=2500&z=185", Output);
	}
}
