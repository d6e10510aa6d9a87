/*
 * Maps the Escape key to a menu change on the main menu controller, chosen per instance by type.
 * buttonDown picks whether pressing or releasing the key fires it.
 */
using UnityEngine;

public class BackKeyMenu : MonoBehaviour {
	public enum MENU_BACK_TYPE {none=0, ChangeToMainMenu, ChangeToCampain, ChangeToLevels, ChangeToOptions};

	private MainMenuController	MCtrl;
	public MENU_BACK_TYPE		type;
	public bool 				buttonDown;

	void  Start(){
		MCtrl = GameObject.Find("/MainMenu/Canvas").GetComponent<MainMenuController>();
	}

	void Update(){
		// Groups as (release and not buttonDown) or (press and buttonDown), so each Escape stroke
		// fires once. A type of none matches no case and does nothing.
		if(Input.GetKeyUp(KeyCode.Escape) && !buttonDown ||
			Input.GetKeyDown(KeyCode.Escape) && buttonDown){
			switch(type){
				case MENU_BACK_TYPE.ChangeToMainMenu:
					MCtrl.ChangeToMainMenu();
					break;
				case MENU_BACK_TYPE.ChangeToCampain:
					MCtrl.ChangeToCampain();
					break;
				case MENU_BACK_TYPE.ChangeToLevels:
					MCtrl.ChangeToLevels();
					break;
				case MENU_BACK_TYPE.ChangeToOptions:
					MCtrl.ChangeToOptions();
					break;
			}
		}
	}
}
