using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

/// <summary>
/// Central controller, kept as a single shared instance in Instance. It holds the chosen vehicle
/// and colour, the score and health, a stack of displayed UI prefabs, and the timing of
/// interstitial ads.
/// </summary>
public class GameManager : MonoBehaviour
{
    #region Variables
    /// <summary>
    /// Set by the first Awake. Any later GameManager destroys itself, so code should reach the
    /// manager through this field.
    /// </summary>
    public static GameManager Instance;
 
    public float levelTime = 120.0f;
    public string MoreGames_URL;                    // MoreGames_URL
    public string Leaderboard_ID;                   // Leaderboard_ID
    public string Analytics_PropertyID;             // Analytics_PropertyID
    public string Analytics_BundleID;				// Analytics_BundleID
    public string Analytics_AppName;				// Analytics_AppName
    public string Analytics_AppVersion;             // Analytics_AppVersion
    public string AdMob_AccountID;					// AdMob_AccountID
    public string AdMob_BannerID;					// AdMob_BannerID
    public string AdMob_InterstitialID;             // AdMob_InterstitialID
 
    public GameObject RootUI;                       // Root of in-game UI
    private GameObject _UIContain;					// Localized root of in-game UI
    public GameObject Loading_Prefab;               // Reference to 'Loading_Prefab'
    public GameObject MainMenu_Prefab;              // Reference to 'MainMenu_Prefab'
    public GameObject Controls_Prefab;              // Reference to 'Controls_Prefab'
    public GameObject MobileHUD_Prefab;		        // Reference to 'MobileHUD_Prefab'
    public GameObject BackScreen_Prefab;            // Reference to 'BackScreen_Prefab'
    public GameObject LevelEnd_Prefab;				// Reference to 'LevelEnd_Prefab'
    public GameObject BonusText_Prefab;             // Reference to 'BonusText_Prefab'
    public GameObject ConfirmLevelEnd_Prefab;       // Reference to 'ConfirmLevelEnd_Prefab'
    public GameObject VehicleSel_Prefab;            // Reference to 'VehicleSel_Prefab'
    public GameObject ConfirmVehicleSelect_Prefab;  // Reference to 'ConfirmVehicleSelect_Prefab'
    public GameObject Radio_Prefab;                 // Reference to 'Radio_Prefab'
    public GameObject LoadingAd_Prefab;             // Reference to 'LoadingAd_Prefab'
 
    private int _selectedVehicle;					// User-defined-selected vehicle (by ID)
    private string _selectedColour;					// User-defined-selected vehicle colour
    private bool _playerInGame;                     // Section active or not
    private int _score;								// Player score
 
    public bool showPeriodicInterstitials = true;	// Whether interstitials can show when the player is playing.
    public bool showLevelEndInterstitial = true;	// Whether interstitials can show when reaching the level end screen.
    public bool showLevelRetryInterstitial = true;	// Whether interstitials can show when restarting a level
 
    public bool timerEnabled = false;               // Should we limit the current level?
    public bool healthEnabled = false;              // Should we enable the damage HUD?
    public bool stuntsEnabled = false;              // Enable stunt gameplay?
    public bool tutorialEnabled = false;            // Automatically load the tutorial? (Currently unused)
    public bool useVehicleSelect = false;			// Should we show vehicle selection?
    public static int cachedVehicleID = 0;			// Manual override for individual level arrangement of player vehicles
    public static bool autoLoadStunt = false;		// Boolean to auto-load stunt mode with the cached vehicle ID, always loads as chase view
    public static bool autoLoadDrift = false;		// Boolean to auto-load drift mode with the cached vehicle ID, always loads as chase view
 
    //HUD private variables
    private float healthTotal;					    // Tracks the current health of the vehicle/player
 
    private bool _allowInterstitials = false;		// Whether interstitials can be displayed on command.
    public GameObject AI_Vehicles = null;			// Level-Specific AI Vehicles to be loaded into the scene
    public List<GameObject> availableVehicles = new List<GameObject>(); //A list of objects that can be spawned in the player select, these are assigned in the editor
    private bool _isRadioOpen = false;				// Whether the Radio UI is open or not
    public Vector3 spawnPosition = new Vector3(90.0f, 1.679135f, -190.0f);	//Default player spawn position
    /// <summary>
    /// Starts at minus interstitialDisplayTime, so the first periodic check needs only
    /// RealTime.time &gt; -120 + 120 = 0.
    /// </summary>
    private static float lastInterstitialDisplayTime = -120.0f; //When we last showed an advert
    /// <summary>
    /// Minimum gap in seconds between periodic interstitials. It is measured from when an ad is
    /// scheduled, not from when it appears.
    /// </summary>
    public static float interstitialDisplayTime = 120.0f; //Show an advert after this much time
 
    private List<GameObject> activeUIPrefabs = new List<GameObject>();  //All currently displayed UI
    public GameObject UIContain
    {
        get { return _UIContain; }
        private set { _UIContain = value; }
    }
 
    public int selectedVehicle
    {
        get { return _selectedVehicle; }
        private set { _selectedVehicle = value; }
    }
 
    public string selectedColour
    {
        get { return _selectedColour; }
        private set { _selectedColour = value; }
    }
 
    public bool playerInGame
    {
        get { return _playerInGame; }
        set { _playerInGame = value; }
    }
 
    public int score
    {
        get { return _score; }
        private set { _score = value; }
    }
 
    private bool _interstitialPending;
 
    public bool interstitialPending
    {
        get { return _interstitialPending; }
        set { _interstitialPending = value; }
    }
 
    /// <summary>
    /// True when at least one UI prefab is tracked and a Controls_Prefab instance has been recorded
    /// by displayPrefab.
    /// </summary>
    public bool isControlSelectVisible
    {
        get
        {
            if (Instance == null)
                return false;
 
            if (Instance.activeUIPrefabs == null)
                return false;
 
            if (Instance.activeUIPrefabs.Count == 0)
                return false;
 
            return controlsObject != null;
        }
    }
 
    /// <summary>
    /// Each auto-load flag is consumed once. Drift is checked first, so if both flags are set,
    /// stunt loads on the following frame. The argument to Screen_MainGame is false for drift and
    /// true for stunt.
    /// </summary>
    private void LateUpdate()
    {
        if (autoLoadDrift)
        {
            cachedVehicleID = 0;
            autoLoadDrift = false;
            IntroClick.levelWasSelected = true; //needed to proper place the camera on load scene
            Screen_Manager.Instance.Screen_MainGame(false);
        }
        else if (autoLoadStunt)
        {
            cachedVehicleID = 0;
            autoLoadStunt = false;
            IntroClick.levelWasSelected = true; //needed to proper place the camera on load scene
            Screen_Manager.Instance.Screen_MainGame(true);
        }
    }
 
    public bool allowInterstitials
    {
        get { return _allowInterstitials; }
        set { _allowInterstitials = value; }
    }
 
    public bool isRadioOpen
    {
        get { return _isRadioOpen; }
        set { _isRadioOpen = value; }
    }
    #endregion
 
    #region Initialization
    /// <summary>
    /// The duplicate is destroyed during Awake, so Unity never calls its Start. Only the first
    /// instance counts plays or builds the UI.
    /// </summary>
    private void Awake()
    {
        //If the instance hasn't been set, define it.
        //Otherwise delete the other instances of the GameManager, since it's
        //basically a private singleton it shouldn't be needed anymore!
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            DestroyImmediate(gameObject);
        }
    }
 
    public static GameManager self;
 
    /// <summary>
    /// The first periodic interstitial gets a 2 second loading overlay. Every later one gets a 4
    /// second countdown instead.
    /// </summary>
    bool hasFirstAdPopped = false;
    // Use this for initialization
    private void Start()
    {
        self = this;
        //Try to keep the device alive.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
 
        // A missing key reads as 0, so the first launch logs play 1. The count is saved at once so
        // it survives if the app is killed.
        int playsMade = getIntData("totalplays") + 1;
        setIntData("totalplays", playsMade);
        saveData();
        GameManager.Instance.Log("This is your " + playsMade + " play!");

        selectedVehicle = getIntData("selectedVehicle");
        selectedColour = getStringData("selectedColour");
 
        // 0 doubles as "nothing stored", because getIntData returns 0 for a missing key. Vehicle 0
        // can therefore never be restored and falls back to 1.
        selectedVehicle = (selectedVehicle != 0) ? selectedVehicle : 1;
        selectedColour = !string.IsNullOrEmpty(selectedColour) ? selectedColour : "red";
 
        //Set-up Ads
        AdHandler.init(false);
        AdHandler.showInterstitial(true);
        interstitialPending = true;
 
        // The UI root must exist before loadingCompleteDialogs runs, because displayPrefab parents
        // every screen under it.
        UIContain = Instantiate(RootUI) as GameObject;
        StartCoroutine(loadingCompleteDialogs("Initial"));
    }
 
    #endregion
 
    void Update()
    {
        // All of these must hold for a periodic ad: player in game, periodic ads enabled, controls
        // screen not showing, gap elapsed, interstitials allowed, ad loaded. Example: last shown
        // at 150, gap 120, so it fires once the time passes 270.
        if (playerInGame && showPeriodicInterstitials && !isControlSelectVisible)
        {
            if (RealTime.time > lastInterstitialDisplayTime + interstitialDisplayTime)
            {
                // In this file allowInterstitials is set true only during the wait loops in
                // loadingCompleteDialogs.
                if (allowInterstitials)
                {
                    if (AdHandler.interstitialReady)
                    {
                        interstitialPending = true;
                        AdHandler.showInterstitial(true);
                        // The timestamp is taken before the 2 or 4 second delay in
                        // ShowInterstitial, so that delay counts toward the next gap.
                        lastInterstitialDisplayTime = RealTime.time;
                        StartCoroutine(ShowInterstitial(hasFirstAdPopped == false));
                    }
                }
            }
        }
    }
 
    IEnumerator ShowInterstitial(bool ShowLoadScreen = false)
    {
        hasFirstAdPopped = true;
 
        GameObject overlay = null;
        if(ShowLoadScreen)
        {
            displayPrefab(LoadingAd_Prefab);
            overlay = activeUIPrefabs[activeUIPrefabs.Count - 1];
        }
 
        if (ShowLoadScreen)
        {
            yield return new WaitForSeconds(2.0f);
        }
        else
        {
            // The countdown length matches the 4 second wait below.
            CountdownText.startCountdown(4);
            yield return new WaitForSeconds(4.0f);
        }
 
        AdHandler.showInterstitialIfReady();
        interstitialPending = false;
 
        if (ShowLoadScreen)
        {
            // Only the overlay is removed: a screen displayed during the wait, such as the level
            // end screen, stays.
            activeUIPrefabs.Remove(overlay);
            DestroyImmediate(overlay);
        }
    }
 
    /// <summary>
    /// Outputs a string into the debug console for tracing
    /// </summary>
    /// <param name="output"></param>
    public void Log(string output)
    {
        Debug.Log(output);
    }
 
    #region Data Manipulation
 
    /// <summary>
    /// Sets the value of a string in the player prefs, overwriting data.
    /// </summary>
    /// <param name="prefString">The key for the string to be changed.</param>
    /// <param name="data">The value for the string to be changed to.</param>
    public void setStringData(string prefString, string data)
    {
        if (PlayerPrefs.HasKey(prefString))
        {
            Instance.Log("Overwriting save data for " + prefString + "..");
        }
        // Written to PlayerPrefs in memory. It reaches disk on saveData or when Unity saves on
        // quit.
        PlayerPrefs.SetString(prefString, data);
    }
 
    /// <summary>
    /// Sets the value of an integer in the player prefs, overwriting data.
    /// </summary>
    /// <param name="prefString">The key for the integer to be changed.</param>
    /// <param name="data">The value for the integer to be changed to.</param>
    public void setIntData(string prefString, int data)
    {
        if (PlayerPrefs.HasKey(prefString))
        {
            Instance.Log("Overwriting save data for " + prefString + "..");
        }
        PlayerPrefs.SetInt(prefString, data);
    }
 
    /// <summary>
    /// Saves current player prefs data, should be run in an OnDestroy when attempting to exit the app.
    /// </summary>
    public void saveData()
    {
        Instance.Log("Saving data!");
        PlayerPrefs.Save();
    }
 
    /// <summary>
    /// Returns a string value from the player prefs
    /// </summary>
    public string getStringData(string prefString)
    {
        if (PlayerPrefs.HasKey(prefString))
        {
            return PlayerPrefs.GetString(prefString);
        }
        return string.Empty;
    }
 
    /// <summary>
    /// Returns an integer value from the player prefs
    /// </summary>
    public int getIntData(string prefString)
    {
        if (PlayerPrefs.HasKey(prefString))
        {
            return PlayerPrefs.GetInt(prefString);
        }
        return 0;
    }
 
    public void increaseScore(int amount)
    {
        // No cap or lower bound. Negative amounts reduce the score, and int overflow wraps
        // silently.
        score = score + amount;
    }
 
    public void spawnVehicle(int id)
    {
        // id is a 0-based index into availableVehicles. An out-of-range id throws.
        Instantiate(Instance.availableVehicles[id]);
    }
 
    public void exitVehicleSelect()
    {
        StartCoroutine(Instance.loadingCompleteDialogs("TheCityControls"));
    }
 
    public void updateHealth(float value)
    {
        if(!healthEnabled)
        {
            return;
        }
 
        // The value replaces the current health; it is not subtracted. Every call at 0 or below
        // requests the level end screen again.
        healthTotal = value;
 
        if ( healthTotal <= 0 )
        {
            Screen_Manager.Instance.Screen_LevelEnd();
        }
    }
    #endregion
 
    #region UI Interaction
 
    //Where UIObject is the BasicPrefab instance (which contains basic UI)
    /// <summary>
    /// Displays a prefab in the GameManager's display root
    /// </summary>
    /// <param name="prefab">Prefab to display, should be attached to a root on the object with basic collider and UISprite</param>
    public void displayPrefab(GameObject prefab)
    {
        // Instantiate in world space and assign its name
        GameObject prefabInstance = Instantiate(prefab) as GameObject;
        // Setting parent keeps world position and scale, so the scale is reset to 1 below to match
        // the UI root.
        prefabInstance.transform.parent = UIContain.transform;
        // Do some nice positioning and scaling
        prefabInstance.transform.localScale = new Vector3(1f, 1f, 1f);
        // The list acts as a stack. removeLastPrefab removes the newest entry and
        // isControlSelectVisible depends on its count.
        activeUIPrefabs.Add(prefabInstance);
 
        if(prefab == Instance.Controls_Prefab)
        {
            controlsObject = prefabInstance;
        }
    }
 
    [HideInInspector]
    private GameObject controlsObject;
 
    public void removeLastPrefab()
    {
        // -1 when the list is empty, which falls through to the log branch.
        int currPrefabIndex = activeUIPrefabs.Count -1;
 
        //Only deactivate the last prefab in the list.
        if(currPrefabIndex >= 0)
        {
            DestroyImmediate( activeUIPrefabs[currPrefabIndex] );
            activeUIPrefabs.RemoveAt( currPrefabIndex );
 
            //If this was the radio then update the bool
            if(isRadioOpen)
            {
                isRadioOpen = false;
            }
        }
        else
        {
            Instance.Log("Attempted to remove last prefab but no UI prefabs were in the scene!");
        }
    }
 
    /// <summary>
    /// Removes all UI prefabs from view and destroys them
    /// </summary>
    public void removeAllPrefabs()
    {
        foreach(GameObject go in activeUIPrefabs)
        {
            DestroyImmediate(go);
        }
 
        if(isRadioOpen)
        {
            isRadioOpen = false;
        }
 
        // Cleared after destroying, so the loop never iterates a list being modified.
        activeUIPrefabs.Clear();
    }
 
    #endregion
 
    #region Screen and Level Selection
 
    public void loadScene(string levelName)
    {
        // UI is cleared even when the name is rejected.
        removeAllPrefabs();
        if (!string.IsNullOrEmpty(levelName))
        {
            StartCoroutine(loadSceneRoutine(levelName));
        }
        else
        {
            Instance.Log("Attempted to load invalid scene! (" + levelName + ")");
        }
    }
    
    private IEnumerator loadSceneRoutine(string levelName)
    {
        AdHandler.hideAdvert();
        displayPrefab(Loading_Prefab);
 
        // Waits one frame so the loading screen is drawn before the level load begins.
        yield return null;
        Application.LoadLevel(levelName);
        // Waits another frame so the new level is in place before the loading screen is removed
        // and the level dialogs run.
        yield return null;
 
        removeAllPrefabs();
 
        StartCoroutine(loadingCompleteDialogs(levelName));
    }
    
    public IEnumerator loadingCompleteDialogs(string levelName)
    {
        // Accepts scene names and the pseudo-names "TheCityControls", "RetryLevel" and "Initial".
        // Unknown names do nothing.
        switch (levelName)
        {
            case "TheCityControls":
                setIntData("selectedVehicle", Instance.selectedVehicle);
                GoogleAnalytics.Instance.LogEvent("Selected Vehicle", "Vehicle ID: " + Instance.selectedVehicle);
                //Prevent overlapping of buttons from .55 banner on indev devices for now.
                if (Screen.width >= 620)
                {
                    AdHandler.showAdvert(true, true);
                }
                else
                {
                    // Example: a 540 pixel wide screen logs 80 overlapped pixels.
                    GoogleAnalytics.Instance.LogEvent("Banner overlap", "Device width was " + Screen.width + " meaning " + (620 - Screen.width) + " pixels of the buttons were being overlapped!");
                }
                removeAllPrefabs();
                displayPrefab(Instance.Controls_Prefab);
                if(AI_Vehicles != null)
                {
                    Instantiate(AI_Vehicles, Vector3.zero, Quaternion.identity);
                }
                break;
            case "scene_TheCity":
                GoogleAnalytics.Instance.LogScreen("Drift Game");
                // Vehicle select appears only with more than one vehicle and useVehicleSelect on.
                // Otherwise cachedVehicleID must be a valid index.
                if (availableVehicles.Count > 1 && useVehicleSelect)
                {
                    displayPrefab(VehicleSel_Prefab);
                }
                else
                {
                    //If we haven't got player select then just spawn the current vehicle.
                    Instantiate(Instance.availableVehicles[cachedVehicleID]);
                    // Started as a new coroutine, so the controls screen and banner appear in the
                    // same frame as the spawn.
                    StartCoroutine(Instance.loadingCompleteDialogs("TheCityControls"));
                }
                score = 0;
                break;
			
            case "scene_TheCrazy":
                GoogleAnalytics.Instance.LogScreen("Stunt Game");
                if (availableVehicles.Count > 1 && useVehicleSelect)
                {
                    displayPrefab(VehicleSel_Prefab);
                }
                else
                {
                    //If we haven't got player select then just spawn the current vehicle.
                    Instantiate(Instance.availableVehicles[cachedVehicleID]);
                    // Stunt mode uses the same controls screen as drift.
                    StartCoroutine(Instance.loadingCompleteDialogs("TheCityControls"));
                }
                score = 0;
                break;
 
            case "scene_Main":
                GoogleAnalytics.Instance.LogScreen("Menu");
 
                displayPrefab(MainMenu_Prefab);
 
                AdHandler.showAdvert(true, true);
                break;
            case "scene_LevelEnd":
                if (showLevelEndInterstitial)
                {
                    AdHandler.showInterstitial(true);
                    // Set just before the check, so the wait below always runs when level end ads
                    // are enabled.
                    interstitialPending = true;
                    //If the interstitial has timed out before we finished then we don't need to wait any longer for it.
                    if (interstitialPending)
                    {
                        allowInterstitials = true;
                        float waitTime = 0;
                        displayPrefab(Loading_Prefab);
                        do
                        {
                            waitTime += Time.deltaTime;
                            yield return null;
                        } while(waitTime < adWaitTime && interstitialPending);
                        allowInterstitials = false;
                    }
                    removeAllPrefabs();
                }
                GoogleAnalytics.Instance.LogScreen("Level End");
                displayPrefab(LevelEnd_Prefab);
                AdHandler.showAdvert(true, true);
                break;
            case "RetryLevel":
                removeAllPrefabs();
                // The loading screen is left up here; this case never removes it.
                displayPrefab(Instance.Loading_Prefab);
                if (showLevelRetryInterstitial)
                {
                    AdHandler.showInterstitial(true);
                    interstitialPending = true;
                    //If the interstitial has timed out before we finished then we don't need to wait any longer for it.
                    if (interstitialPending)
                    {
                        allowInterstitials = true;
                        float waitTime = 0;
                        do
                        {
                            waitTime += Time.deltaTime;
                            yield return null;
                        } while(waitTime < adWaitTime && interstitialPending);
                        allowInterstitials = false;
                    }
                }
                // Retry always restarts in drift mode (false).
                Screen_Manager.Instance.Screen_MainGame(false);
                break;
            case "Initial":
                if (interstitialPending)
                {
                    allowInterstitials = true;
                    displayPrefab(Loading_Prefab);
                    float waitTime = 0;
                    do
                    {
                        waitTime += Time.deltaTime;
                        yield return null;
                    } while(waitTime < adWaitTime && interstitialPending);
                    allowInterstitials = false;
                } //We want a full interstitial right at the start for monetization. Hence we don't show an advert, just go back to the main menu.
                removeAllPrefabs();
                StartCoroutine(loadingCompleteDialogs("scene_Main"));
                break;
        }
        yield return true;
    }
 
    public void selectVehicle(int vehicleID)
    {
 
        // Ids above availableVehicles.Count leave the selection unchanged.
        if (vehicleID <= availableVehicles.Count)
        {
            selectedVehicle = vehicleID;
        }
    }
 
    public void selectColour(string colour)
    {
        selectedColour = colour;
    }
 
    #endregion
 
    /// <summary>
    /// Gets the screen size category of the device, for render texture assignment
    /// </summary>
    public static int getScreenSize()
    {
        float deviceDensity = JarLoader.GetDensity();
        float deviceWidth = Screen.width;
 
        //Disregard density if it is 0
        if (deviceDensity <= 0)
            deviceDensity = 160;
 
        //Compare the screen width against density-scaled thresholds
        if (deviceWidth >= 738.0f * (deviceDensity / 160.0f))
        {
            return 2;
        }
 
        if (deviceWidth >= 478.0f * (deviceDensity / 160.0f))
        {
            return 1;
        }
 
        Debug.Log("Screen too small! Displaying anyway..");
        // Screens below the smaller threshold still get category 1, so the result is always 1 or
        // 2.
        return 1;
    }
	
	/// <summary>
	/// Longest time in seconds the load dialogs wait for a pending interstitial.
	/// </summary>
	public float adWaitTime = 2.0f;
}
