using UnityEngine;

public class IAS_Manager : MonoBehaviour {
	
	public static IAS_Manager Instance;
	public string BundleID;
	public string AppVersion;
	
	/// <summary>
	/// Only the first instance to wake becomes Instance; later ones are never reached through it.
	/// </summary>
	void Awake () {
		if(!Instance){
			Instance = this;
		}
	}
	
	public void ProcessRequest(string url){
		new WWW(url);
	}
}
