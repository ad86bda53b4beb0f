/*
 * Turns stunt reports into bonus points and on-screen text. Each stunt raises the combo count,
 * adds a reward to a pending target score and restarts a timer. Update eases the displayed number
 * toward that target while the label is visible, and once the timer reaches 9 seconds the whole
 * target is paid into the score, the tweens play and the combo resets. calculateReward also builds
 * the running label of stunt names and the combo text.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Bonus_Handler : MonoBehaviour {
	
	public static Bonus_Handler Instance;
	public UILabel bonusNumber, bonusText, bonusCombo;
	public UITweener bonusNumberTween, bonusTextTween, bonusComboTween;
	
	private int targetScore, comboCount, ringsCollected;
	private float curScore;
	private float lastBonus = 9f;
	private bool lastBonusState = true;
	
	/// <summary>
	/// Only the first instance becomes Instance; later ones leave it in place.
	/// </summary>
	void Awake () {
		if(!Instance){
			Instance = this;
		}	
	}
	
	// Use this for initialization
	void Start () {
		c_tracker.Instance.gameObject.SendMessage("storeBonusHandler", this.gameObject, SendMessageOptions.DontRequireReceiver);
	}
	
	// Update is called once per frame
	public void Update () {
		// lastBonus starts at 9 and lastBonusState at true, so this branch calls submitComboScore
		// each frame but it returns at once until a stunt is registered.
		if(lastBonus >= 9f){
			submitComboScore();
		}else{
			if(bonusNumber.isVisible){
				lastBonus += Time.deltaTime;
				// Closes a deltaTime fraction of the gap each frame: target 600, shown 0,
				// deltaTime 0.02 adds 12.
				curScore += (targetScore - curScore) * Time.deltaTime;
				bonusNumber.text = Mathf.RoundToInt(curScore).ToString();
			}
		}
	}
	
	public void submitComboScore(){
		// Returns early so a combo is paid only once, however many frames pass after the timer
		// runs out.
		if(lastBonusState){
			return;
		}
		lastBonusState = true;
		Score_Handler.Instance.increaseScore(targetScore);
		bonusNumberTween.PlayForward();
		bonusTextTween.PlayForward();
		bonusComboTween.PlayForward();
		comboCount = 0;
		targetScore = 0;
		curScore = 0;
	}
	
	public void clearBonusNumber(){
		bonusNumber.text = string.Empty;
		bonusNumber.transform.localScale = Vector3.one;
	}

	public void clearBonusText(){
		bonusText.text = string.Empty;
		bonusText.transform.localScale = Vector3.one;
	}
	
	public void clearBonusCombo(){
		bonusCombo.text = string.Empty;
		bonusCombo.transform.localScale = Vector3.one;
	}
	
	public void healthReceiver(float health){
		GameManager.Instance.updateHealth(health);
	}
	
	/// <summary>
	/// Expects the stunt name at index 0 and its duration at index 1; the duration goes through
	/// float.Parse, which throws on text that is not a number.
	/// </summary>
	public void stuntReceiver(IList stuntInfo){
		string stuntName = stuntInfo[0].ToString();
		float stuntTime = float.Parse(stuntInfo[1].ToString());
		stuntRegister(stuntName, stuntTime);
	}
	
	public void stuntRegister(string stuntName, float stuntTime){

		// Incremented before calculateReward, so the first stunt of a combo is scored with a
		// multiplier of 1.
		comboCount++;
		targetScore += calculateReward(stuntName, stuntTime);
		lastBonus = 0;
		lastBonusState = false;
	}
	
	/// <summary>
	/// Unknown stunt names add 0 points but still append "Unknown" to the label and still count
	/// toward the combo.
	/// </summary>
	private int calculateReward(string stuntName, float stuntTime){
		float increase = 0;
		string name = "Unknown";
		switch(stuntName){
			case "left 2 wheels": 
            	name = "2 Wheeler (left)";
            	// Timed stunts scale with duration: a drift of 0.5 s as the second stunt gives 30
            	// × 3.5 × 2 = 210.
            	increase = 100f * (stuntTime * 10f) * (comboCount > 0 ? comboCount : 1);
            	break;
            case "right 2 wheels": 
            	name = "2 Wheeler (right)";
            	increase = 100f * (stuntTime * 10f) * (comboCount > 0 ? comboCount : 1);
            	break;
            case "drift": 
            	name = "Drift";
            	increase = 30f * (stuntTime * 7f) * (comboCount > 0 ? comboCount : 1);
            	break;
            case "jump":  
            	name = "Jump";
            	increase = 70f * (stuntTime * 5f) * (comboCount > 0 ? comboCount : 1);
            	break;
            case "backflip":  
            	name = "Backflip";
            	increase = 350f * (comboCount > 0 ? comboCount : 1);
            	break;
            case "frontflip":  
            	name = "Frontflip";
            	increase = 350f * (comboCount > 0 ? comboCount : 1);
            	break;
            case "right roll":  
            	name = "Barrel roll (right)";
            	increase = 250f * (comboCount > 0 ? comboCount : 1);
            	break;
            case "left roll":  
            	name = "Barrel roll (left)";
            	increase = 250f * (comboCount > 0 ? comboCount : 1);
            	break;
            case "ring":  
            	// ringsCollected is never reset here, so each further ring is worth 100 more; the
            	// first ring as a lone stunt gives 600 and shows the hint.
            	ringsCollected++;
            	name = "Ring collected (" + ringsCollected + " out of 8)";
            	increase = (500 + (ringsCollected*100)) * (comboCount > 0 ? comboCount : 1);
            	if(ringsCollected == 1){
					RingHint_Handler.Instance.showHint();	
				}
            	break;
            case "roadblock":  
            	name = "Roadblock smash";
            	increase = 300f * (comboCount > 0 ? comboCount : 1);
            	break;
            case "crates":  
            	name = "Crate smash";
            	increase = 300f * (comboCount > 0 ? comboCount : 1);
            	break;
		}
		
		// Rebuilds the label from its newest names, since Split and Reverse walk it from last to
		// first.
		if(bonusText.text.Length > 0){
			string newName = string.Empty;
			string[] delimArray = new string[]{" + "};
			List<string> nameList = new List<string>(bonusText.text.Split(delimArray, System.StringSplitOptions.None));
			if(nameList.Count > 1){
				nameList.Reverse();
				foreach(string item in nameList){
					// Names are prepended while the kept text is under 30 characters, so the final
					// one can push it past 30 and older names are dropped.
					if(newName.Length < 30){
						newName = item + (newName.Length > 0 ?  " + " + newName : string.Empty);	
					}
				}
				bonusText.text = newName + " + " + name;
			}else{
				bonusText.text += " + " + name;
			}
		}else{
			bonusText.text = name;
		}
		// Combo text appears from the second stunt onward.
		if(comboCount > 1){
			bonusCombo.text = "Combo (x" + comboCount + ")";
		}
		// Rounded to the nearest int before being added to targetScore.
		return Mathf.RoundToInt(increase);
	}
}
