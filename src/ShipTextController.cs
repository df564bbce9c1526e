/*
 * Shows the saved star total and cycles through a set of text objects. At level 59 it shows only
 * the second text and does not cycle.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ShipTextController : MonoBehaviour {

	public GameObject[] textObjs;
	public Text starCountText;
	public float timeBetweenTexts = 5f;

	void Start () {
		starCountText.text = PlayerPrefs.GetInt ("TOTAL_STARS", 0) + string.Empty;
		if (PlayerPrefs.GetInt ("CURRENT_LEVEL", 1) != 59) {
			StartCoroutine (TextSwitching ());
		} else {
			textObjs[0].SetActive(false);
			textObjs[1].SetActive(true);
		}
	}

	IEnumerator TextSwitching(){
		textObjs [0].SetActive (false);
		// With three texts the order is 1, 2, 1, 2 and so on, each shown for timeBetweenTexts
		// seconds. Index 0 is hidden and never shown again.
		for (int i = 1; i < textObjs.Length; i++) {

			textObjs[i].SetActive(true);
			yield return new WaitForSeconds(timeBetweenTexts);
			textObjs[i].SetActive(false);
			if(i == textObjs.Length-1){
				// Set to 0 so the loop's increment restarts at 1.
				i = 0;
			}
		}
	}

}
