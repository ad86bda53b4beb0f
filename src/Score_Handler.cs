/*
 * Keeps its first instance as Instance and passes each score increase to GameManager.
 */
using UnityEngine;

public class Score_Handler : MonoBehaviour {
	
	public static Score_Handler Instance;
	
	void Awake () {
		if(!Instance){
			Instance = this;
		}
	}
	
	public void increaseScore(int amount){
		GameManager.Instance.increaseScore(amount);
	}
}
