/*
 * Drives the level-select map scene. On start it fades in from black. If the tutorial has not been
 * done, it loads level 1 at once. If the "next" flag is set, it clears the flag and blinks the map
 * ship for the current level. Picking a ship or pressing Escape fades to black and then loads a
 * scene.
 */
using UnityEngine;
using System.Collections;

public class MenuManager : MonoBehaviour {

	public ScreenController screenController;

	void Start(){
		screenController.SetAlpha (1f);
		StartCoroutine (screenController.FadeBlack (0f));
		// A tutorial value of 0, which is also the default when the key is unset, skips the map
		// and loads level 1.
		if (PlayerPrefs.GetInt (LevelDataManager.TUTORIAL_PLAYER_PREF, 0) == 0) {
			ShipSelected (1);
		} else if (PlayerPrefs.GetInt (LevelDataManager.NEXT_PRESSED_PREF, 0) == 1) {
			// The flag is cleared before the blink, so only this load of the map blinks the ship.
			PlayerPrefs.SetInt (LevelDataManager.NEXT_PRESSED_PREF, 0);
			int currentLevel = PlayerPrefs.GetInt (LevelDataManager.CURRENT_LEVEL_PREF, 1);
			foreach (MapShipController ship in FindObjectsOfType<MapShipController> ()) {
				if (ship.level == currentLevel)
					StartCoroutine (ship.BlinkShip ());
			}
		}
	}

	public void ShipSelected(int shipID){
		PlayerPrefs.SetInt (LevelDataManager.CURRENT_LEVEL_PREF, shipID);
		StartCoroutine (LoadLevel (shipID));
	}

	IEnumerator LoadLevel(int shipID){
		// The scene load waits for the fade to reach full black, so the switch stays hidden.
		yield return StartCoroutine (screenController.FadeBlack (1f));
		yield return Application.LoadLevelAsync ("Gameplay Test");
	}

	IEnumerator LoadMainMenu(){
		yield return StartCoroutine (screenController.FadeBlack (1f));
		yield return Application.LoadLevelAsync ("MainMenu");
	}

	void Update(){
		if (Input.GetKeyDown (KeyCode.Escape)) {
			StartCoroutine (LoadMainMenu());
		}
	}

}
