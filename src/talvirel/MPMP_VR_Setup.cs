/*
 * On start, passes the mesh filter and vrMode to MPMP.Set_VR_UV. It then fits the optional
 * camera's viewport to the matching screen half.
 */
using UnityEngine;


namespace talvirel{
	[RequireComponent(typeof(MeshRenderer))]
	[RequireComponent(typeof(MeshFilter))]
	public class MPMP_VR_Setup:MonoBehaviour{

		public VRVideoMode vrMode;
		MeshFilter _meshf;
		public Camera vrCamera;

		void Start () {
			this._meshf = GetComponent<MeshFilter>();
			MPMP.Set_VR_UV(this._meshf, vrMode);
			UpdateCamera();
		}


		public void UpdateCamera () {
			if (vrCamera == null) return;
			// Any mode not listed leaves rect unchanged.
			switch (vrMode) {
			case VRVideoMode.LEFT :
				vrCamera.rect = new Rect (0f, 0f, 0.5f, 1f);
				break;
			case VRVideoMode.RIGHT :
				vrCamera.rect = new Rect (0.5f, 0f, 0.5f, 1f);
				break;
			case VRVideoMode.TOP :
				vrCamera.rect = new Rect (0.0f, 0.5f, 1f, 0.5f);
				break;
			case VRVideoMode.BOTTOM :
				vrCamera.rect = new Rect (0f, 0f, 1f, 0.5f);
				break;

			}

			// The culling mask is set for a null-free camera in every mode; layer 8 gives 256, so
			// only this object's layer renders.
			vrCamera.cullingMask = 1 << gameObject.layer;
		}
	}
}
