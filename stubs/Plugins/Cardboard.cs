// Stand-in for the Cardboard VR SDK's Cardboard script (a device SDK): the VR switch, Recenter, and the phone's
// back key, which is Escape here.
using UnityEngine;

public class Cardboard : MonoBehaviour {
	// The one in the scene.
	public static Cardboard SDK;
	public bool VRModeEnabled;

	public bool BackButtonPressed { get { return Input.GetKeyDown(KeyCode.Escape); } }

	void Awake() {
		SDK = this;
	}

	public void Recenter() {
		Debug.Log("Cardboard recentered");
	}
}
