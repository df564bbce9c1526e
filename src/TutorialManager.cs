using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Guides the tutorial level: a finger over the alien to tap next in the first stage, then an
/// order played with the aliens locked that the player repeats.
/// </summary>
public class TutorialManager : MonoBehaviour {

	public Image finger;
	public bool fingerPressed;

	LevelManager levelManager;
	List<AlienController>[] orders = new List<AlienController>[2];
	int stage;
	int nextAlien;

	void Awake () {
		levelManager = GetComponent<LevelManager> ();
	}

	// Each stage's order takes the aliens in turn, as many sounds as the level gives that stage.
	public List<AlienController> StartTutorial(int levelName){
		int[] soundsPerStage = LevelDataManager.instance.levelList[levelName].soundsPerStage;
		for (int s = 0; s < orders.Length; s++) {
			orders[s] = new List<AlienController> ();
			for (int i = 0; i < soundsPerStage[s]; i++) {
				orders[s].Add (levelManager.alienList[i % levelManager.alienList.Length].GetComponentInChildren<AlienController> ());
			}
		}
		fingerPressed = true;
		return orders[0];
	}

	public List<AlienController> GetSecondOrder(){
		stage = 1;
		nextAlien = 0;
		return orders[1];
	}

	public void LockAliens(bool locked){
		foreach (GameObject alien in levelManager.alienList) {
			alien.GetComponentInChildren<AlienController> ().isLocked = locked;
		}
	}

	public void RightPressed(){
		nextAlien++;
		if (stage == 1 && nextAlien >= orders[1].Count) {
			PlayerPrefs.SetInt (LevelDataManager.TUTORIAL_PLAYER_PREF, 1);
		}
	}

	public void WrongPressed(){
		nextAlien = 0;
	}

	// The finger follows the first stage's order and hides once it is done.
	void Update () {
		if (fingerPressed && levelManager.isTutorial) {
			fingerPressed = false;
			finger.gameObject.SetActive (stage == 0 && nextAlien < orders[0].Count);
			if (finger.gameObject.activeSelf) {
				finger.transform.position = orders[0][nextAlien].transform.position;
			}
		}
	}
}
