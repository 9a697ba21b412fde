/*
 * Rotates this object locally while the left mouse button is held. Mouse or first-touch deltas
 * build up a target Euler angle, which is either applied directly or slerped toward.
 */
using UnityEngine;
 
public class RotateCamera : MonoBehaviour
{
	public float XSensitivity = 2f;
	public float YSensitivity = 2f;
	public float smoothTime = 5f;
	public bool smooth = false;
	private bool m_cursorIsLocked = true;

	private Quaternion m_CameraTargetRot;
	private Vector3 m_CameraTargetEuler;


	void Awake(){
		m_CameraTargetRot = transform.localRotation;
		m_CameraTargetEuler = transform.localEulerAngles;
	}

	/// <summary>
	/// Zeroing the target too makes the next drag start from identity instead of snapping back.
	/// </summary>
	public void Reset(){
		transform.localEulerAngles = Vector3.zero;
		m_CameraTargetEuler = Vector3.zero;

	}
 
	void Update()
	{
		if(Input.GetMouseButton(0)) {
			var mouseX = Input.GetAxis("Mouse X") * XSensitivity;
			var mouseY = Input.GetAxis("Mouse Y") * YSensitivity;

			// Touch replaces the mouse values with raw pixel deltas, unscaled by sensitivity, and
			// with X negated.
			if(Input.touchCount > 0) {
				mouseX = -Input.touches[0].deltaPosition.x;
				mouseY = Input.touches[0].deltaPosition.y;
			}

			// Vertical motion changes pitch and horizontal motion changes yaw, with no clamping.
			m_CameraTargetEuler += new Vector3(mouseY, mouseX, 0);

			if (smooth){
				// At smoothTime 5 and 0.02s frames, t is 0.1 per frame; easing only runs while the
				// button is held.
				transform.localRotation = Quaternion.Slerp(transform.localRotation, Quaternion.Euler(m_CameraTargetEuler),
					smoothTime*Time.deltaTime);
			}
			else {
				transform.localEulerAngles = m_CameraTargetEuler;
			}
		}
	}
}
