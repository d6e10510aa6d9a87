/*
 * Switches the HUD panels and the build and drive info texts between build, drive and score modes,
 * and formats the price and elapsed-time readouts. SetMode changes panel visibility at once but
 * fades texts over one second. The drive text is faded in separately by TimeFadeIn.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDController : MonoBehaviour
{
	public enum Mode{BUILD, DRIVE, SCORE}
	private Mode mode;

	public GameObject BuildInfos;
	public GameObject BuildArrow;
	public GameObject DriveInfos;

	public Text infoBuild;
	public Text infoDrive;

	private bool fade;
	private float fade_time;
	
	void Awake ()
	{
		infoBuild.text = string.Empty;
		infoDrive.text = string.Empty;

		fade = false;
	}
	
	void Start ()
	{	
	}

	void Update ()
	{
	}

	public void SetMode(Mode new_mode)
	{
		mode = new_mode;

		switch(mode)
		{
		case Mode.BUILD:
			BuildInfos.SetActive(true);
			BuildArrow.SetActive(true);
			DriveInfos.SetActive(false);
			// CrossFadeAlpha runs over 1 second and, with false, follows the time scale.
			infoBuild.CrossFadeAlpha(1.0f, 1.0f, false);
			infoDrive.CrossFadeAlpha(0.0f,1.0f,false);
			break;
		case Mode.DRIVE:
			BuildInfos.SetActive(false);
			BuildArrow.SetActive(false);
			DriveInfos.SetActive(true);
			infoBuild.CrossFadeAlpha(0.0f, 1.0f, false);
			break;
		case Mode.SCORE:
			infoDrive.CrossFadeAlpha(0.0f,1.0f,false);
			break;
		}
	}

	public void UpdatePrice(int value)
	{
		infoBuild.text = "Price: "+value+" Coins";
	}

	public void UpdateTime(float value)
	{
		int minutes = Mathf.FloorToInt(value / 60F);
		int seconds = Mathf.FloorToInt(value % 60F);
		// Hundredths of a second: 75.456 gives 1 minute, 15 seconds and 45, shown as Time
		// 01:15:45.
		int fraction = Mathf.FloorToInt((value * 100F) % 100F);

		infoDrive.text = string.Format("Time {0:00}:{1:00}:{2:00}", minutes, seconds, fraction);
	}

	public void TimeFadeIn()
	{	
		infoBuild.gameObject.SetActive(false);
		infoDrive.gameObject.SetActive(true);
		infoDrive.CrossFadeAlpha(1.0f,1.0f,false);
	}
}
