/*
 * Switches VR rendering on or off by setting VRSettings.enabled, reached through Instance.
 */
using UnityEngine;
using UnityEngine.VR;

public class VRManager : MonoBehaviour {

	public static VRManager Instance;

	private void Awake() {
		Instance = this;
	}

	public void GoVR () {
		VRSettings.enabled = true;
	}

	public void GoNoVR () {
		VRSettings.enabled = false;
	}

}
