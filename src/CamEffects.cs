/*
 * Controls the main camera: it records the camera's base field of view, widens it by 20 degrees
 * while the bike is boosting, and switches the "bases" and "bases_Lower" layers in the culling
 * mask by camera height and the bike's stairs state. Setting currentCamera also shares the camera
 * with Billboarder and stores the draw-distance preference.
 */
using UnityEngine;

public class CamEffects : MonoBehaviour {

	public static CamEffects self;
	
	private static float defaultFOV = 50;
	private static float FOVMax = 20f;
	public float FOVTime = 1f;
	
	private static float targetFOV = 50f;
	
	public static Camera _currentCamera;
	
	/// <summary>
	/// The setter reads the new camera's field of view, so FOVMax is always 20 above it, whatever
	/// the initial values.
	/// </summary>
	public static Camera currentCamera{
		get{
			return _currentCamera;	
		}
		set{
			defaultFOV = value.fieldOfView;
			FOVMax = defaultFOV + 20;
			_currentCamera = value;
			setDrawDistance(false);
		}
	}

	// Use this for initialization
	void Start () {
		self = this;
		Billboarder.currentCamera = currentCamera = GetComponent<Camera>();
	}
	
	/// <summary>
	/// An all-zero layerCullDistances array leaves every layer at the camera's far clip; only the
	/// stored preference depends on inVal.
	/// </summary>
	public static void setDrawDistance(bool inVal){
		if(self != null){
			// Runs only after Start has set self, which happens before Start assigns the camera.
			currentCamera.layerCullDistances = new float[32];
			PlayerPrefs.SetInt("draw_distance", (inVal ? 1 : 0));
		}
	}
	
	bool lastInStairs = false;
	bool lastUpStairs = false;
	bool lastDownStairs = false;
	
	bool didFirst = false;
	
	/// <summary>
	/// Layer masks are rewritten only when a state changes, or on the first step after the bike and
	/// camera appear.
	/// </summary>
	void FixedUpdate(){
		if(Motorcycle_Controller.self == null || currentCamera == null){
			didFirst = false;
			return;	
		}
		bool inStairs = Motorcycle_Controller.staticInStairs;
		// The height ranges overlap: between 76 and 82 both layers are visible, above 82 only the
		// upper one, below 76 only the lower.
		bool upStairs = currentCamera.transform.position.y > 76f;
		bool downStairs = currentCamera.transform.position.y < 82f;
		
		if(inStairs != lastInStairs || upStairs != lastUpStairs || didFirst == false || downStairs != lastDownStairs){
			didFirst = true;
			bool showUpper = (upStairs || inStairs);
			if(showUpper){
				currentCamera.cullingMask |= 1 << (LayerMask.NameToLayer("bases")) ;
			}else{
				// Setting the bit and then XOR-ing it clears it whatever its previous state.
				currentCamera.cullingMask |= 1 << (LayerMask.NameToLayer("bases")) ;
				currentCamera.cullingMask ^= 1 << (LayerMask.NameToLayer("bases")) ;
			}
			bool showLower = (downStairs || inStairs);
			if(showLower){
				currentCamera.cullingMask |= 1 << (LayerMask.NameToLayer("bases_Lower")) ;
			}else{
				currentCamera.cullingMask |= 1 << (LayerMask.NameToLayer("bases_Lower")) ;
				currentCamera.cullingMask ^= 1 << (LayerMask.NameToLayer("bases_Lower")) ;
			}
		}
		lastInStairs = inStairs;
		lastUpStairs = upStairs;
		lastDownStairs = downStairs;
	}
	
	// Update is called once per frame
	void Update () {
		if(currentCamera){
			if(Motorcycle_Controller.self != null && GameManager.Instance != null && GameManager.Instance.playerInGame){
				if(Motorcycle_Controller.self.boostTime > 0){
					targetFOV = FOVMax;
				}else{
					targetFOV = defaultFOV;
				}
				// Eases toward the target: at 50 with target 70, deltaTime 0.02 and FOVTime 1, the
				// view widens by 0.4 this frame.
				currentCamera.fieldOfView += (targetFOV - currentCamera.fieldOfView) * Time.deltaTime * FOVTime;
			}else{
				currentCamera.fieldOfView = defaultFOV;	
			}
		}
	}
}
