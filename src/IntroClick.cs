/*
 * Holds one static flag, false at start, that other code sets.
 */
using UnityEngine;

public class IntroClick : MonoBehaviour {
	
	public static bool levelWasSelected = false;
}
