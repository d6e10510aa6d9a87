/*
 * Eases the camera toward move_to on each late frame unless paused; SetPosition jumps there at
 * once and stops the easing.
 */
using UnityEngine;

public class CameraController : MonoBehaviour {
	public Vector3 move_to;
	
	// Use this for initialization
	void Start () {
		
	}

	void LateUpdate () {
		if (ApplicationData.pause) {
			return;
		}

		transform.position = Vector3.Lerp (transform.position, move_to, Time.deltaTime);

	}

	public void SetPosition(Vector3 position){
		transform.position = position;
		move_to = position;
	}
}
