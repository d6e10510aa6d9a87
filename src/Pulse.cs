/*
 * Scales an object between 1 and 1.2 times its starting scale while pulsing, with a full cycle
 * taking 2 seconds. addTime shifts the phase, where 0.2 equals one second, and stopping eases the
 * scale back to 1.
 */
using UnityEngine;

public class Pulse : MonoBehaviour
{
	public float startScale = 1.0f;
	public float speed = 1.0f;
	
	private Vector3 init_scale;
	private float scale_value;
	
	private bool pulse = false;
	
	public bool autostart;
	
	public float addTime;

	void Start ()
	{
		init_scale = transform.localScale;
		scale_value = startScale;

		if(autostart)
			StartPulse();
	}
	
	void Update()
	{
		float target = 1.0f+Mathf.PingPong(Time.time*0.2f+addTime, 0.2f);
		if(!pulse)
			target = 1.0f;
		
		scale_value = Mathf.Lerp(scale_value, target, Time.deltaTime*2.0f*speed);
		
		transform.localScale = init_scale*scale_value;
	}
	
	public void StartPulse()
	{
		if(pulse)
			return;
		
		pulse = true;
	}
	
	public void StopPulse()
	{
		pulse = false;
	}
}
