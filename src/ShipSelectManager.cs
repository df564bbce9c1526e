using UnityEngine;
using System.Collections;

public class ShipSelectManager : MonoBehaviour {

	public ScreenController screenController;

	void Start(){
		// Starts fully black, then fades to clear.
		screenController.SetAlpha (1f);
		StartCoroutine (screenController.FadeBlack (0f));
	}

	public void ShipSelected(int shipID){
		StartCoroutine (LoadLevel (shipID));
	}

	IEnumerator LoadLevel(int shipID){
		// The fade must finish before loading so the switch happens behind black.
		yield return StartCoroutine (screenController.FadeBlack (1f));
		AsyncOperation asyncLoadMenu = Application.LoadLevelAsync ("Gameplay Test");
		yield return asyncLoadMenu;
	}

	IEnumerator LoadMainMenu(){
		yield return StartCoroutine (screenController.FadeBlack (1f));
		AsyncOperation asyncLoadMenu = Application.LoadLevelAsync ("MainMenu");
		yield return asyncLoadMenu;
	}

	void Update(){
		// Escape also arrives from the Android back button.
		if (Input.GetKeyDown (KeyCode.Escape)) {
			StartCoroutine (LoadMainMenu());
		}
	}

}
