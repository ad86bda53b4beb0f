/*
 * Shows a "Loading Ad" countdown on a label. startCountdown records the start time and length in
 * static fields, and Update enables the label only for that span, updating the remaining seconds
 * each frame.
 */
using UnityEngine;

public class CountdownText : MonoBehaviour {
	
	public static CountdownText self = null;
	public UILabel theLabel;
	
	static float startTime, displayTime;
	bool isEnabled = false, lastEnabled = false;
	void Start(){
		self = this;
		if(theLabel == null){
			theLabel = gameObject.GetComponent<UILabel>();
			if(theLabel != null){
				theLabel.enabled = false;
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(theLabel == null){
			return;
		}
		// A countdown that has not been started has a display time of 0, so the label stays off.
		if(Time.time < startTime + displayTime){
			isEnabled = true;
		}else{
			isEnabled = false;
		}
		// The label's enabled state is changed only on transitions, not every frame.
		if(isEnabled && !lastEnabled){
			theLabel.enabled = true;
		}
		if(!isEnabled && lastEnabled){
			theLabel.enabled = false;
		}
		if(isEnabled){
			float time = displayTime - (Time.time - startTime);
			if(time < 0){
				time = 0;	
			}
			theLabel.text = "Loading Ad: " + formatTime(time);
		}
		lastEnabled = isEnabled;
	}
	
	public static string formatTime(float inVal){
		// "#.#" drops the leading zero and any trailing ".0": 0.5 gives ".5" and 2 gives "2",
		// which the steps below turn into "0.5" and "2.0".
		string formatted = (inVal).ToString("#.#");
		// Values under 0.1 would format as an empty string, so they are forced to ".0" and shown
		// as "0.0".
		if(inVal < 0.1f){
			formatted = ".0";	
		}
		if(formatted.StartsWith(".")){
			formatted = "0" + formatted;	
		}
		if(formatted.IndexOf(".") == -1){
			formatted = formatted + ".0";	
		}
		return formatted;
	}
	
	/// <summary>
	/// Does nothing until an instance with a label has started; a new call restarts the countdown
	/// from now.
	/// </summary>
	public static void startCountdown(float inTime){
		if(self == null || self.theLabel == null){
			return;	
		}
		startTime = Time.time;
		displayTime = inTime;
	}
}
