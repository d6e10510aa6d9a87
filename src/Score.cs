/*
 * Drives the end-of-level flow. At start it hides the score menu and shows the pause icon.
 * EnableControl then shows the menu, opens the build-result page or, for race_only runs, the race
 * page, and sets play_state to SCORE. InitButtons wires the score and pause buttons to restart the
 * level, drive again, advance the campaign or ask to exit. Restart paths reset the scene through
 * LevelController and the build and drive controls. Exit and next-level paths save the track and
 * campaign progress before LevelLoader changes scene, with mode and state kept in ApplicationData.
 */
using UnityEngine;
using UnityEngine.UI;

public class Score : MonoBehaviour {

	 public GameObject menu;
	 private LevelController levelController;
	 private bool control_active;

	 private ControlBuild controlBuild;
	 private ControlDrive controlDrive;
	
	 private GameObject pause_icon;
	
	 private UIPageController pageController;
	 private ScorePage1Controller page1Controller;

	private PauseController Pause;

	private GameObject sceneImage;

	 public GameObject AskExitWindow;
	 public GameObject AskExitSaveTrackWindow;

	void Awake () {

			control_active = false;

			controlBuild = GetComponent<ControlBuild>();
			controlDrive = GetComponent<ControlDrive>();
		
			Pause = GetComponent<PauseController>();

			// Scene objects are found by absolute hierarchy path. If any of them is renamed or
			// moved, Find returns null and the chained GetComponent call throws.
			levelController = GameObject.Find("/Level/LevelController").GetComponent<LevelController>();
			menu = GameObject.Find("/Level/GameControl/Canvas/Score");

			pageController = GameObject.Find("/Level/GameControl/Canvas/Score").GetComponent<UIPageController>();
			page1Controller = GameObject.Find("/Level/GameControl/Canvas/Score/ScorePage1").GetComponent<ScorePage1Controller>();

			pause_icon = GameObject.Find("/Level/GameControl/Canvas/ImagePause");

			sceneImage = GameObject.Find("/Level/ScreenshotCameraTrack");
		// The screenshot camera object stays inactive until SaveTrackImage turns it on for a
		// single capture.
		sceneImage.SetActive(false);
	}
	
	void Start () {
			// Buttons are wired before DisableControl hides the menu, because GameObject.Find only
			// returns active objects.
			InitButtons();
			DisableControl();

	}

	public void RestartLevel() {


			Debug.Log("restart level");

		
			// Depth 0 also resets Action components, which returns the level to its build phase.
			// Clearing race_only makes the next score screen start on the build-result page.
			levelController.ResetLevel(0);

			controlBuild.Reset();
				
			controlBuild.EnableControl();
			ApplicationData.race_only = false;

			controlDrive.Reset();

			Pause.DisablePause();

			DisableControl();
	}

	public void DriveAgain () {

		// Depth 1 resets only the cars and keeps the built track. race_only makes the next score
		// screen open straight at the race page.
		levelController.ResetLevel(1);

		ApplicationData.race_only = true;
		controlDrive.EnableControl();

		Pause.DisablePause();
		DisableControl();
	}

	public void CampainNextLevel () {

		// Progress is saved before load_level is advanced, so CampainData stores current_level+1
		// as the level reached.
		SaveCampainLevel();

		ApplicationData.load_level = ApplicationData.current_level+1;

		GameObject.Find("/LevelLoader").GetComponent<LevelLoadController>().LoadLevel();
	}

	public void ExitGame () {

		// Campaign progress is saved only once a result exists, in SCORE state. A new track is
		// saved only after it has been driven or scored, so leaving during building writes no
		// track.
		if ( ApplicationData.game_mode == ApplicationData.GameMode.CAMPAIN && ApplicationData.play_state == ApplicationData.PlayState.SCORE ) {
			Debug.Log("campain save");
			SaveCampainLevel();
		}

		if (ApplicationData.game_mode == ApplicationData.GameMode.NEWTRACK) {
			if (ApplicationData.play_state == ApplicationData.PlayState.DRIVE || ApplicationData.play_state == ApplicationData.PlayState.SCORE) {
				SaveTrack();
			}
		}

		// Flushes pending PlayerPrefs changes before the scene switch.
		PlayerPrefs.Save();

		GameObject.Find("/LevelLoader").GetComponent<LevelLoadController>().ChangeToMainMenu();
	}	

	public void EnableControl () {



			control_active = true;

			menu.SetActive(true);
			pause_icon.SetActive(false);
		
		if ( ApplicationData.race_only ) {
				pageController.SetPage(1);
		} else {
				pageController.SetPage(0);

				// Page 0 animates the build result and moves on to page 1 by itself, so only this
				// path needs page1Controller started.
				page1Controller.EnableControl(0.60f, 0.50f, 0.40f);
		}
			ApplicationData.play_state = ApplicationData.PlayState.SCORE;
	}

	private void DisableControl () {

		control_active = false;

		// Disabling the page controller also hides the best-time marker and deactivates the Score
		// object.
		pageController.Disable();
		menu.SetActive(false);
		pause_icon.SetActive(true);
	}

	public void AskExit () {
		// In NEWTRACK mode after driving or scoring, the save-track dialog replaces the plain exit
		// dialog.
		if (ApplicationData.game_mode == ApplicationData.GameMode.NEWTRACK) {
			if (ApplicationData.play_state == ApplicationData.PlayState.DRIVE || ApplicationData.play_state == ApplicationData.PlayState.SCORE) {
				AskExitSaveTrackWindow.SetActive(true);
				return;
			}
		}
		AskExitWindow.SetActive(true);
	}



	private void SaveScore () {
	}

	private void CheckBestTime () {

		ApplicationData.is_besttime = false;
		// A stored best time of 0 counts as none recorded, so a best is flagged only against a
		// positive best. For example, 41.2 against 45.0 sets is_besttime, but against 0 it does
		// not.
		if ( ApplicationData.level_race_time < ApplicationData.track_best_time && ApplicationData.track_best_time > 0.0f ) {
			ApplicationData.is_besttime = true;

			
		}
	}

	private void SaveTrackImage () {
		sceneImage.SetActive(true);
		// Screenshot writes the image for the current track_id, then deactivates this camera
		// object again.
		sceneImage.GetComponent<TakeScreenshot>().Screenshot();
		 
	}

	public void SaveTrack () {

		string trackData = controlBuild.GetTrackData();

		ApplicationData.SaveTrack(true, trackData);
	
		SaveTrackImage();
	}

	private void SaveBestTime () {
	}

	public void SaveCampainLevel () {

		SaveTrack();

		CampainData campainData = new CampainData ();

		// On a death the score gains 0, and the statistic is "0;" plus the race time with
		// died_time_add added. Otherwise it is build plus bonus points and the race time, e.g.
		// 1000 plus 200 and 63.5 give "1200;63.5".
		campainData.level = (ApplicationData.current_level + 1);
		campainData.score += ApplicationData.died ? 0 : ApplicationData.level_score;
		if (!ApplicationData.died) {
			campainData.new_statistic = (ApplicationData.level_build_points + ApplicationData.level_build_bonus_points) + ";" + ApplicationData.level_race_time;
		} else {
			campainData.new_statistic = "0;" + (ApplicationData.level_race_time + ApplicationData.died_time_add);
		}
		campainData.Save();
	}


	private void InitButtons () {
	
			Button buttonRestartLevel = GameObject.Find("/Level/GameControl/Canvas/Score/ScorePage2/ImageRaceResultBG/Buttons/ButtonRestartLevel").GetComponent<Button>();
			// RemoveAllListeners drops listeners added from script, so handlers don't stack if
			// InitButtons runs again. The same pattern repeats for each button below.
			buttonRestartLevel.onClick.RemoveAllListeners();
			
			buttonRestartLevel.onClick.AddListener(() => {
				
				this.RestartLevel();
				
			});	

			Button buttonDriveAgain = GameObject.Find("/Level/GameControl/Canvas/Score/ScorePage2/ImageRaceResultBG/Buttons/ButtonDriveAgain").GetComponent<Button>();
			buttonDriveAgain.onClick.RemoveAllListeners();
			
			buttonDriveAgain.onClick.AddListener(() => {
				
				this.DriveAgain();
				
			});	

		Button buttonNextLevel = GameObject.Find("/Level/GameControl/Canvas/Score/ScorePage2/ImageRaceResultBG/Buttons/ImageNextLevel").GetComponent<Button>();
		buttonNextLevel.onClick.RemoveAllListeners();
		
		buttonNextLevel.onClick.AddListener(() => {
			
			this.CampainNextLevel();
			
		});	

		Button buttonExit = GameObject.Find("/Level/GameControl/Canvas/Score/ScorePage2/ImageRaceResultBG/Buttons/ButtonExit").GetComponent<Button>();
		buttonExit.onClick.RemoveAllListeners();
		
		buttonExit.onClick.AddListener(() => {
			
			this.AskExit();
			
		});	

		Button buttonPause = GameObject.Find("/Level/GameControl/Canvas/ImagePause").GetComponent<Button>();
		buttonPause.onClick.RemoveAllListeners();
		
		buttonPause.onClick.AddListener(() => {
			
			Pause.EnablePause();
			
		});	

		Button buttonRestartLevelPause = GameObject.Find("/Level/GameControl/Canvas/Pause/ImagePauseBG/Buttons/ButtonRestartLevel").GetComponent<Button>();
		buttonRestartLevelPause.onClick.RemoveAllListeners();
		
		buttonRestartLevelPause.onClick.AddListener(() => {
			
			this.RestartLevel();
			
		});	

		Button buttonRestartRacePause = GameObject.Find("/Level/GameControl/Canvas/Pause/ImagePauseBG/Buttons/ButtonsMove/ButtonRestartRace").GetComponent<Button>();
		buttonRestartRacePause.onClick.RemoveAllListeners();
		
		buttonRestartRacePause.onClick.AddListener(() => {
			
			this.DriveAgain();
			
		});	

		Button buttonExitPause = GameObject.Find("/Level/GameControl/Canvas/Pause/ImagePauseBG/Buttons/ButtonsMove/ButtonExit").GetComponent<Button>();
		buttonExitPause.onClick.RemoveAllListeners();
		
		buttonExitPause.onClick.AddListener(() => {
			
			this.AskExit();
			
		});	



		// Track-race modes have no build phase, so both restart-level buttons are destroyed. The
		// remaining pause buttons are moved to local position (0, 100, 0).
		if (ApplicationData.game_mode == ApplicationData.GameMode.TRACK_RACE || ApplicationData.game_mode == ApplicationData.GameMode.TRACK_RACE_FAVORITE) {
			Destroy (buttonRestartLevel.gameObject);
			Destroy (buttonRestartLevelPause.gameObject);

			GameObject o = GameObject.Find("/Level/GameControl/Canvas/Pause/ImagePauseBG/Buttons/ButtonsMove");

			o.transform.localPosition = new Vector3(0, 100, 0);
		}

		// The next-level button is kept only outside NEWTRACK and the two track-race modes.
		if (ApplicationData.game_mode == ApplicationData.GameMode.NEWTRACK || ApplicationData.game_mode == ApplicationData.GameMode.TRACK_RACE || ApplicationData.game_mode == ApplicationData.GameMode.TRACK_RACE_FAVORITE) {
			Destroy (buttonNextLevel.gameObject);
		}
	}
}
