/*
 * Keeps a static list of billboard objects that turn to face the shared camera. Each registers
 * itself in Start and removes itself in OnDestroy, and StaticUpdate, which BillboardManager calls
 * every frame, turns only those near the player's bike.
 */
using UnityEngine;
using System.Collections.Generic;

public class Billboarder : MonoBehaviour {
	
	public static List<Billboarder> billboarderList = new List<Billboarder>();
	public static Camera currentCamera;

	public static void StaticUpdate(){
		// Nothing turns until the bike exists, the game is running and CamEffects has set the
		// camera.
		if(Motorcycle_Controller.self != null && GameManager.Instance != null && GameManager.Instance.playerInGame && currentCamera != null){
			float px = Motorcycle_Controller.self.body.transform.position.x;
			float pz = Motorcycle_Controller.self.body.transform.position.z;
			float range = 100;
			Transform t = currentCamera.transform;
			for (var i = 0; i < billboarderList.Count; i++) {
				Billboarder b = billboarderList[i];
				// Destroyed billboards leave the static list in OnDestroy.
				if(b != null){
					float tdx = px - b.transform.position.x;
					float tdz = pz - b.transform.position.z;
					// The test is a square 100 units each way on x and z, ignoring height; with
					// the bike at the origin, a billboard at x 50, z 120 has tdz -120 and is
					// skipped.
					if(tdx > -range && tdx < range && tdz > -range && tdz < range){
						b.tick(t);
					}	
				}
			}
		}
	}
	
	void Start(){
		// The IndexOf check keeps a billboard from being listed twice if Start is reached again.
		if(billboarderList.IndexOf(this) == -1){
			billboarderList.Add(this);	
		}
		// Scales the object down to 80% of its size once, when it registers.
		transform.localScale *= 0.8f;
	}
	
	void OnDestroy(){
		billboarderList.Remove(this);
	}
	
	void tick(Transform inTransform){
		transform.LookAt(inTransform, Vector3.up);
	}
}
