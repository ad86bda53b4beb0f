using UnityEngine;

/// <summary>
/// Logs events and screens to Google Analytics through IAS_Analytics. A screen is an event of
/// category "Screen".
/// </summary>
public class GoogleAnalytics : MonoBehaviour {
	
	public static GoogleAnalytics Instance;
	private IAS_Analytics analytics;
	
	void Awake () {
		if(!Instance){
			Instance = this;
		}
	}
	
	public void LogEvent(string category, string action){
		// Made on first use, once IAS_Manager holds the bundle id and version.
		if(analytics == null){
			analytics = new IAS_Analytics();
		}
		analytics.LogEvent(category, action);
	}
	
	public void LogScreen(string screenName){
		LogEvent("Screen", screenName);
	}
}
