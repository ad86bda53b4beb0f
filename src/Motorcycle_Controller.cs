using UnityEngine;

/// <summary>
/// The player's vehicle. Its physics sets boostTime and staticInStairs; body is the object whose
/// transform is the vehicle's place.
/// </summary>
public class Motorcycle_Controller : MonoBehaviour {
	
	public static Motorcycle_Controller self;
	public static bool staticInStairs = false;
	public GameObject body;
	public float boostTime = 0;
	
	void Start () {
		self = this;
	}
}
