/*
 * Keeps its first instance as Instance; showHint turns the hint label on.
 */
using UnityEngine;

public class RingHint_Handler : MonoBehaviour {
	
	public static RingHint_Handler Instance;
	public UILabel hintLabel;
	
	void Awake () {
		if(!Instance){
			Instance = this;
		}
	}
	
	public void showHint(){
		hintLabel.enabled = true;
	}
}
