/*
 * Drives every billboard's per-frame facing update from a single Update call.
 */
using UnityEngine;

public class BillboardManager : MonoBehaviour {
	void Update () {
		Billboarder.StaticUpdate();
	}
}
