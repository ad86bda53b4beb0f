// Stand-in for NGUI, the user interface kit the game's HUD is built with: outside code that can't
// be had here. Only the members the scripts call, doing their plain work.
using UnityEngine;

public class UILabel : MonoBehaviour {
	public string text = "";

	public bool isVisible {
		get { return enabled; }
	}
}

public class UITweener : MonoBehaviour {
	public GameObject eventReceiver;
	public string callWhenFinished;

	// The tween finishes at once and sends its finished message to the receiver.
	public void PlayForward(){
		if(eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished)){
			eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
		}
	}
}

public static class RealTime {
	public static float time {
		get { return Time.time; }
	}
}
