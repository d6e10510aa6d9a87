/*
 * Button handlers for an exit prompt: quit through the Score component or return to the main menu.
 */
using UnityEngine;

public class GameAskExit : MonoBehaviour
{

	public Score ScoreController;

	public void ExitGame()
	{
		ScoreController.ExitGame();
	}

	public void LoadMainMenu()
	{
		GameObject.Find("/LevelLoader").GetComponent<LevelLoadController>().ChangeToMainMenu();
	}
}
