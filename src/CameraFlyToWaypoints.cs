/*
 * After EnableControl, flies this object through Waypoints in order, speeding up to a cap. Once it
 * comes within one unit of the last waypoint, it calls ControlDrive.EnableControl.
 */
using UnityEngine;

public class CameraFlyToWaypoints : MonoBehaviour {
	public Transform[] Waypoints;
	public ControlDrive controlDrive;

	private bool control_active;
	private int waypoint_index;
	private Vector3 direction_smooth;
	private float speed;

	// Use this for initialization
	void Start () {
		control_active = false;
		waypoint_index = 0;
		speed = 0f;
	}



	void FixedUpdate () {
		if (!control_active || Waypoints.Length < 1) {
			return;		
		}
		Vector3 dir;
		float dist;
		
		dist = Vector3.Distance (transform.position, Waypoints [waypoint_index].position);
		
		if (dist < 1) {
			waypoint_index += 1;
			if (waypoint_index >= Waypoints.Length) {
				control_active = false;
				controlDrive.EnableControl ();
				return;
			}
		}
		
		// Speed grows by 20 per second and reaches the cap of 50 after 2.5 seconds.
		speed += Time.deltaTime * 20;
		if (speed > 50) {
			speed = 50;
		}

		
		dir = Waypoints [waypoint_index].position - transform.position;

		
		// Smoothing the direction makes the path curve gently between waypoints rather than turn
		// sharply.
		direction_smooth = Vector3.Lerp (direction_smooth, dir, Time.deltaTime);

		transform.position += direction_smooth.normalized * Time.deltaTime * speed;
	}
	
	public void EnableControl(){
		control_active = true;
		waypoint_index = 0;
		speed = 0f; 
	}
}
