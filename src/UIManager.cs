/*
 * Shows and animates the level screen's interface: level number, stage text, progress bar with
 * separators, countdown, listen sign, help button with its counter, and the pause, fail and end
 * screens with score and stars. The void methods change state at once, while the IEnumerator
 * methods are coroutines that the caller must start or yield. Most animations advance a value by
 * Time.deltaTime/animationTime each frame, so they take animationTime seconds. FillProgressBar and
 * BlinkHelp run until the fillingProgressBar and blinkHelp flags are cleared; BlinkRetry runs
 * until failScreen is inactive.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// The level screen's interface, driven by the LevelManager on the same object.
/// </summary>
public class UIManager : MonoBehaviour {

	public int currentLevel;
	public Text levelText;
	public Text progressText;
	public GameObject playButton;
	public Text countdownText;
	public Image progressFiller;
	public Image redFiller;
	public bool fillingProgressBar;
	public GameObject[] progressSeparators;
	public GameObject listenSign;
	public GameObject helpButton;
	public Text helpCounterText;
	public bool blinkHelp;
	public GameObject failScreen;
	public Button retryButton;
	public GameObject pauseScreenParent;
	public Text scoreText;
	public GameObject congrats;
	public GameObject endScreen;
	public GameObject nextLock;
	public Image[] endStars;
	public float animationTime = 0.5f;

	void Start () {
		// currentLevel is read only here, so it must be set before this object's first frame;
		// later changes don't reach the label.
		levelText.text = currentLevel + string.Empty;
	}

	public void SetProgressText(int stage, int totalStages){
		progressText.text = stage + "/" + totalStages;
	}

	public void SetPlayActive(){
		playButton.SetActive (true);
	}

	public void SetPlayInactive(){
		playButton.SetActive (false);
	}

	public IEnumerator ShowCountdown(){
		countdownText.gameObject.SetActive (true);
		// Shows 3, 2 and 1 for one second each, then hides the text: about three seconds in all.
		for (int i = 3; i > 0; i--) {
			countdownText.text = i + string.Empty;
			yield return new WaitForSeconds (1f);
		}
		countdownText.gameObject.SetActive (false);
	}

	// Stops early when fillingProgressBar is cleared, leaving the bar where it got to.
	public IEnumerator FillProgressBar(float start, float end){
		fillingProgressBar = true;
		float i = 0f;
		while (i < 1f && fillingProgressBar) {
			i += Time.deltaTime/animationTime;
			// Lerp clamps i at 1, so a last step that overshoots still lands exactly on end.
			progressFiller.fillAmount = Mathf.Lerp (start, end, i);
			yield return 0;
		}
		// Cleared on both ways out, so a later fill can start.
		fillingProgressBar = false;
	}

	public IEnumerator FillRedBar(){
		float i = 0f;
		while (i < 1f) {
			i += Time.deltaTime/animationTime;
			redFiller.fillAmount = Mathf.Lerp (0f, 1f, i);
			yield return 0;
		}
	}

	public void ResetProgressFillers(){
		progressFiller.fillAmount = 0f;
		redFiller.fillAmount = 0f;
	}

	public void SetProgressSeparators(int sounds){
		float width = progressFiller.rectTransform.sizeDelta.x;
		for (int i = 0; i < progressSeparators.Length; i++) {
			// For sounds = 4, three separators show at width·(0.25−0.5), 0 and +0.25·width; with a
			// width of 800 that is −200, 0 and 200. Each one is placed even while hidden.
			progressSeparators[i].SetActive (i < sounds - 1);
			progressSeparators[i].transform.localPosition = new Vector3 (width * ((i + 1f)/sounds - 0.5f), 0f, 0f);
		}
	}

	public IEnumerator ShowListenSign(int stage, bool showSlider){
		listenSign.SetActive (true);
		if (showSlider) {
			Vector3 end = listenSign.transform.localPosition;
			// Slides in from one screen width to the left, ending where the sign already was.
			Vector3 start = end - new Vector3 (Screen.width, 0f, 0f);
			float i = 0f;
			while (i < 1f) {
				i += Time.deltaTime/animationTime;
				listenSign.transform.localPosition = Vector3.Lerp (start, end, i);
				yield return 0;
			}
		}
	}

	public IEnumerator HideListenSign(){
		listenSign.SetActive (false);
		yield break;
	}

	public IEnumerator BlinkHelp(){
		for (float i = 0f; blinkHelp; i += Time.deltaTime) {
			// Pulses the scale between 1 and 1.1 and back every two seconds until blinkHelp is
			// cleared, then resets it to 1.
			helpButton.transform.localScale = Vector3.one * (1f + 0.1f * Mathf.PingPong (i, 1f));
			yield return 0;
		}
		helpButton.transform.localScale = Vector3.one;
	}

	public void HideHelp(){
		helpButton.SetActive (false);
	}

	public IEnumerator StartHelpCounter(float seconds){
		helpButton.SetActive (true);
		helpCounterText.gameObject.SetActive (true);
		for (float left = seconds; left > 0f; left -= Time.deltaTime) {
			// Shows the seconds left rounded up: 2.5 shows 3 and 0.3 shows 1.
			helpCounterText.text = Mathf.CeilToInt (left) + string.Empty;
			yield return 0;
		}
		helpCounterText.gameObject.SetActive (false);
		// The help button becomes clickable only once the countdown ends.
		helpButton.GetComponent<Button> ().interactable = true;
	}

	public void ShowFailScreen(){
		failScreen.SetActive (true);
	}

	public void HideFailScreen(){
		failScreen.SetActive (false);
	}

	public void DisableRetry(){
		retryButton.interactable = false;
	}

	// Started just before the fail screen shows, so it pulses once before it checks.
	public IEnumerator BlinkRetry(){
		float i = 0f;
		do {
			i += Time.deltaTime;
			retryButton.transform.localScale = Vector3.one * (1f + 0.1f * Mathf.PingPong (i, 1f));
			yield return 0;
		} while (failScreen.activeSelf);
		retryButton.transform.localScale = Vector3.one;
	}

	public IEnumerator SetMidLevelScore(int from, int to){
		float i = 0f;
		while (i < 1f) {
			i += Time.deltaTime/animationTime;
			// The score counts up from `from` to `to` over animationTime, rounded to whole points.
			scoreText.text = Mathf.RoundToInt (Mathf.Lerp (from, to, i)) + string.Empty;
			yield return 0;
		}
	}

	public void ShowCongrats(){
		congrats.SetActive (true);
	}

	public void HideCongrats(){
		congrats.SetActive (false);
	}

	public void ShowEndScreen(){
		endScreen.SetActive (true);
	}

	public void OpenLock(){
		nextLock.SetActive (false);
	}

	public IEnumerator ShowScore(int score, int maxScore, float starPercent2, float starPercent3){
		yield return StartCoroutine (SetMidLevelScore (0, score));
		endStars[0].enabled = true;
		// The first star is always given. For maxScore 1000 and starPercent2 0.6, the second needs
		// 600 or more. The stars appear only after the count-up ends.
		endStars[1].enabled = score >= maxScore * starPercent2;
		endStars[2].enabled = score >= maxScore * starPercent3;
	}
}
