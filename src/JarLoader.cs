using UnityEngine;

public class JarLoader {
	
	/// <summary>
	/// The screen's density in dpi.
	/// </summary>
	public static float GetDensity(){
		return Screen.dpi;
	}
}
