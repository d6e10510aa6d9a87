/*
 * Trigger zone that reacts when an object named QuadInfo or tagged PlayerZiel enters, using the
 * build, drive and score components it looks up on the main camera at start. NEWPOSITION zones
 * move the build view and can retarget the arrow. ZIEL zones hand control from building to driving
 * once and report the car's finish.
 */
using UnityEngine;

public class Action : MonoBehaviour {
	public enum Type {NONE, NEWPOSITION, ZIEL}		
	public Type type;
	public Transform newPosition, oldPosition, newTarget;

	public ControlBuild controlBuild;
	public ControlDrive controlDrive;

	public Score controlScore;

	private bool active;
	private Transform notify;

	// Use this for initialization
	void Start () {
		GameObject camera = GameObject.Find ("/Level/GameControl/Main Camera");
		controlDrive = camera.GetComponent<ControlDrive> ();
		controlBuild = camera.GetComponent<ControlBuild> ();
		controlScore = camera.GetComponent<Score> ();
		notify = transform.FindChild ("Notify");
		Reset ();
	}

	// Update is called once per frame
	void Update () {
	
	}

	void OnTriggerEnter(Collider other){
		switch (type) {
		case Type.NEWPOSITION:
			if (other.name == "QuadInfo") {
				controlBuild.SetToPosition (newPosition.position, oldPosition.position);
				if (newTarget != null) {
					controlBuild.SetNewArrowTarget (newTarget.position);
				}
			}
			break;
		case Type.ZIEL:
			// The hand-over happens only while active is set, so a second QuadInfo entry does
			// nothing until Reset sets it again.
			if (other.name == "QuadInfo" && active) {
				controlBuild.DisableControl ();
				controlDrive.EnableControl ();
				active = false;
			}

			if (other.tag == "PlayerZiel") {
				controlDrive.CarReachedFinish ();

				if (notify) {
					notify.GetComponent<NotifyFinish> ().Run ();
				}
			}

			Debug.Log(" action: " + other.tag);

			break;
		default:
			//do nothing
			break;
		}
	}

	public void Reset(){
		active = true;
	}
}
