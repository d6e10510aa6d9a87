/*
 * Registers this street's position with ControlBuild on start, optionally with a replacement
 * position read from the NewStreetPosition child. In the editor, gizmos draw a green line and
 * sphere linking the two positions, raised one unit.
 */
using UnityEngine;

public class RegisterStaticStreet : MonoBehaviour
{
	public bool setOldPosition;
	public bool doNotRegister;

	private Vector3 info_position;
	private Vector3 old_position;

	void Start ()
	{
		if(setOldPosition)
		{
			old_position = transform.position;
			info_position = transform.Find("NewStreetPosition").transform.position;
		}
		// When setOldPosition is false, both extra positions are still zero when passed to
		// ControlBuild.
		if(!doNotRegister)
			GameObject.Find("/Level/GameControl/Main Camera").GetComponent<ControlBuild>().RegisterStaticStreet(transform.position, setOldPosition, info_position, old_position);
	}

	void OnDrawGizmos()
	{
		if(!setOldPosition)
			return;
		
		Transform t = transform.Find("NewStreetPosition");
		if(!t)
			return;

		info_position = t.position+new Vector3(0.0f, 1.0f, 0.0f);
		old_position = transform.position+new Vector3(0.0f, 1.0f, 0.0f);

		Gizmos.color = Color.green;
		Gizmos.DrawLine(info_position, old_position);
		Gizmos.DrawSphere(info_position, 0.5f);
	}
}
