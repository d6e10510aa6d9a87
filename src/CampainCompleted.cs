/*
 * Records campaign completion in PlayerPrefs as soon as the object starts, and offers a handler
 * that returns to the main menu through the scene's level loader.
 */
using UnityEngine;

public class CampainCompleted : MonoBehaviour {

	// Use this for initialization
	void Start () {
		PlayerPrefs.SetInt("CampainCompleted", 1);
		PlayerPrefs.Save ();
	}
	

	public void GoToMainMenu(){
		LevelLoadController lctrl = GameObject.Find("/LevelLoader").GetComponent<LevelLoadController>();
		lctrl.ChangeToMainMenu();
	}
}
