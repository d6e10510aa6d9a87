/*
 * Handles pausing a single-player level. EnablePause shows the pause panel, sets the global pause
 * flag, pauses the car, and hides the on-screen controller and pause icon. DisablePause reverses
 * this. Update slides the panel to the screen centre while paused and back above the screen after
 * unpausing. In a network game, Start hides the panel.
 */
using UnityEngine;
using UnitySampleAssets.Vehicles.Car;
using UnityEngine.UI;

public class PauseController : MonoBehaviour
{
	private GameObject pause;

	private bool scroll_in;
	private bool scroll_out;
	private Vector3 scroll_to;

	private CarControl car;

	private GameObject controller;
	private bool controller_active_status;

	private GameObject icon;

	private Button restartRaceButton;

	void Awake()
	{
		pause = GameObject.Find("/Level/GameControl/Canvas/Pause");
		icon = GameObject.Find("/Level/GameControl/Canvas/ImagePause");
		restartRaceButton = GameObject.Find("/Level/GameControl/Canvas/Pause/ImagePauseBG/Buttons/ButtonsMove/ButtonRestartRace").GetComponent<Button>();
		car = GameObject.Find("/Level/GameControl/Car").GetComponent<CarControl>();
		controller = GameObject.Find("/Level/GameControl/Controller");

		scroll_in = false;
		scroll_out = false;
	}

	void Start ()
	{
		if(ApplicationData.is_network_game)
		{
			pause.SetActive(false);
			return;
		}
		// Parks the panel above the screen. At 1280x720 it sits at (640, 1800), the same point
		// that scroll-out returns to.
		pause.transform.position = new Vector3(Camera.main.pixelWidth, Camera.main.pixelHeight*5.0f, 0.0f)*0.5f;
	}

	void Update ()
	{
		if(ApplicationData.pause)
		{
			if(scroll_in)
			{
				scroll_to = new Vector3(Camera.main.pixelWidth, Camera.main.pixelHeight, 0.0f)*0.5f;
				// Lerping a fraction of the remaining distance each frame slows the panel as it
				// nears the target. It stops once within 0.1 pixel.
				pause.transform.position = Vector3.Lerp(pause.transform.position, scroll_to, Time.deltaTime*5.0f);
				if(Vector3.Distance(pause.transform.position, scroll_to)<0.1f)
				{
					scroll_in = false;
				}
			}
		}

		// Scroll-out runs whether or not the game is paused, and at twice the speed of scroll-in.
		if(scroll_out)
		{
			scroll_to = new Vector3(Camera.main.pixelWidth, Camera.main.pixelHeight*5.0f, 0.0f)*0.5f;
			pause.transform.position = Vector3.Lerp(pause.transform.position, scroll_to, Time.deltaTime*10.0f);
			if(Vector3.Distance(pause.transform.position, scroll_to)<0.1f)
			{
				scroll_out = false;
			}
		}
	}

	public void EnablePause()
	{
		pause.SetActive(true);
		ApplicationData.pause = true;
		scroll_in = true;
		scroll_out = false;
		car.Pause();
		// The controller's active state is saved before it is hidden, so DisablePause restores it
		// as it was.
		controller_active_status = controller.activeSelf;
		controller.SetActive(false);
		icon.SetActive(false);
		restartRaceButton.interactable = ApplicationData.play_state==ApplicationData.PlayState.DRIVE;
	}

	public void DisablePause()
	{
		scroll_in = false;
		scroll_out = true;
		ApplicationData.pause = false;
		car.UnPause();
		controller.SetActive(controller_active_status);
		icon.SetActive(true);
	}
}
