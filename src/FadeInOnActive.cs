/*
 * Makes a text flash each time its object is activated. Start zeroes the alpha and deactivates the
 * object. On activation, Update raises the alpha for 1.5 seconds, lowers it to zero, then
 * deactivates the object and rearms for the next activation.
 */
using UnityEngine;
using UnityEngine.UI;

public class FadeInOnActive : MonoBehaviour
{
	private Color c;
	private Text Info;

	private bool fadein;
	private bool fadeout;

	private float wait;

	void Start ()
	{
		Info = GetComponent<Text>();
		c = Info.color;
		c.a = 0.0f;
		Info.color = c;

		fadein = true;
		wait = 1.5f;

		gameObject.SetActive(false);
	}
	
	void Update ()
	{
		if(fadein)
		{
			c = Info.color;
			c.a += Time.deltaTime;
			Info.color = c;

			wait -= Time.deltaTime;

			if(wait<0.0f)
			{
				fadeout = true;
				fadein = false;
			}

			return;
		}

		if(fadeout)
		{
			c = Info.color;
			c.a -= Time.deltaTime;
			Info.color = c;

			if(c.a<=0.0f)
			{
				fadeout = false;
				fadein = true;
				wait = 1.5f;
				gameObject.SetActive(false);
			}
		}
	}
}
