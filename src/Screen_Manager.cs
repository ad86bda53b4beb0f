using UnityEngine;

/// <summary>
/// Opens the game's levels: it puts the player in game and hands the level to GameManager.loadScene.
/// </summary>
public class Screen_Manager : MonoBehaviour {
	
	public static Screen_Manager Instance;
	
	void Awake () {
		if(!Instance){
			Instance = this;
		}
	}
	
	public void Screen_MainGame(bool stunts){
		GameManager.Instance.playerInGame = true;
		GameManager.Instance.loadScene(stunts ? "scene_TheCrazy" : "scene_TheCity");
	}
	
	public void Screen_LevelEnd(){
		GameManager.Instance.loadScene("scene_LevelEnd");
	}
}
