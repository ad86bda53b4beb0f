using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The vehicle's stunt tracker. Each stunt and health reading the vehicle reports is passed on to
/// the stored Bonus_Handler object as a message.
/// </summary>
public class c_tracker : MonoBehaviour {
	
	public static c_tracker Instance;
	private GameObject bonusHandler;
	
	// Set in Awake, so it is there when Bonus_Handler starts.
	void Awake () {
		if(!Instance){
			Instance = this;
		}
	}
	
	public void storeBonusHandler(GameObject handler){
		bonusHandler = handler;
	}
	
	public void sendStunt(string stuntName, float stuntTime){
		bonusHandler.SendMessage("stuntReceiver", new List<object>{ stuntName, stuntTime }, SendMessageOptions.DontRequireReceiver);
	}
	
	public void sendHealth(float health){
		bonusHandler.SendMessage("healthReceiver", health, SendMessageOptions.DontRequireReceiver);
	}
}
