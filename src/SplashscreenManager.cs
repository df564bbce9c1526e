/*
 * Runs the startup sequence. It fades in the first splash image and waits until a language is set.
 * It then fades in the intro text for that language while the buttons fade out, and fades through
 * black to a blinking loading label. Once the level data has loaded, it stops that blink and
 * pulses the play control until StartGame clears blinkParent and loads the main menu. The
 * blinkLoading handle ties the two parts together: PlaySplashscreens starts it and Start stops it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class SplashscreenManager : MonoBehaviour {

	public ScreenController screenController;
	public Image currentSplashscreen;
	public Sprite[] splashScreens;
	public Image introTextPT, introTextUK, loadText;
	public Sprite ptLoadSprite, enLoadSprite, loadingSprite;
	public Text loadingText;
	public Transform playParent;
	public CanvasGroup buttons;
	public float splashFadeTime = 2f, loadingTime = 2f;
	bool blinkParent = true;
	IEnumerator blinkLoading;

	// Use this for initialization
	IEnumerator Start () {
		loadingText.text = LanguageController.instance.Get_Translation ("LOADING_TEXT");
		yield return StartCoroutine (PlaySplashscreens ());
		// Yields the level data's loading routine, so the play control waits for loading to
		// finish.
		yield return LevelDataManager.instance.loadingRoutine;
		Debug.Log (LevelDataManager.instance.levelList.Count);
		// blinkLoading is always set at this point, because PlaySplashscreens assigns it before
		// its last yield and has fully finished here.
		StopCoroutine (blinkLoading);
		StartCoroutine (BlinkPlay());
	}

	IEnumerator BlinkPlay(){
		loadingText.gameObject.SetActive (false);
		playParent.gameObject.SetActive (true);
		float i = 0f;
		bool enlarging = true;
		Vector3 start = Vector3.one;
		Vector3 end = new Vector3 (1.2f, 1.2f, 1.2f);
		int animCounter = 0;
		while (blinkParent) {

			i+= Time.deltaTime;
			if (enlarging) {
				// One grow or shrink step takes about one second, from scale 1 up to 1.2 or back.
				playParent.localScale = Vector3.Lerp (start, end, i);
			} else {
				playParent.localScale = Vector3.Lerp (end, start, i);
			}
			if (i >= 1f) {
				animCounter++;
				enlarging = !enlarging;
				i = 0f;
				// After two steps, one grow and one shrink, it pauses for one second before the
				// next pulse.
				if(animCounter == 2){
					animCounter = 0;
					yield return new WaitForSeconds (1f);
				}
			}
			yield return 0;

		}
	}

	IEnumerator PlayLoadingScreen(){
		screenController.SetAlpha (1f);
		currentSplashscreen.color = Color.white;
		currentSplashscreen.sprite = loadingSprite;
		yield return StartCoroutine (screenController.FadeBlack (0f));
		StartCoroutine (BlinkLoadingText ());
	}

	public void StartGame(){
		blinkParent = false;
		// Clearing blinkParent first ends the BlinkPlay loop before the scene changes.
		Application.LoadLevel ("MainMenu");
	}

	IEnumerator BlinkLoadingText(){
		// Pushes alpha up to full, so the first pass fades out from opaque.
		loadingText.color += new Color (0f, 0f, 0f, 1f);
		float startAlpha = 1f, endAlpha = 0f;
		float i = 0f;
		while (true) {

			// Once alpha reaches either end, the direction reverses and i resets, giving a fade of
			// about one second each way.
			if(loadingText.color.a >= 1f){
				i = 0f;
				startAlpha = 1f;
				endAlpha = 0f;
			}else if(loadingText.color.a <= 0f){
				i = 0f;
				startAlpha = 0f;
				endAlpha = 1f;
			}

			i+= Time.deltaTime;
			float curAlpha = Mathf.Lerp (startAlpha, endAlpha, i);
			loadingText.color = new Color(loadingText.color.r, loadingText.color.g, loadingText.color.b, curAlpha);

			yield return 0;
		}
	}

	IEnumerator FadeText(){
		float i = 0f;
		while (i < 1f) {
			i+= Time.deltaTime;
			float curAlpha = Mathf.Lerp(0f, 1f, i);
			// Button alpha and intro text alpha move in opposite directions over about one second.
			buttons.alpha = Mathf.Lerp(1f, 0f, i);
			if(LanguageController.currentLanguage == "PT"){
				introTextPT.color = new Color(introTextPT.color.r, introTextPT.color.g, introTextPT.color.b, curAlpha);
			}else{
				introTextUK.color = new Color(introTextUK.color.r, introTextUK.color.g, introTextUK.color.b, curAlpha);
			}
			yield return 0;
		}

	}

	public IEnumerator PlaySplashscreens(){
		screenController.SetAlpha (1f);
		currentSplashscreen.color = Color.white;
		currentSplashscreen.sprite = splashScreens [0];
		yield return StartCoroutine (screenController.FadeBlack (0f));
		// Checks each frame until LanguageController.currentLanguage is not null.
		while (LanguageController.currentLanguage == null) {
			yield return 0;
		}
		yield return StartCoroutine (FadeText ());
		yield return new WaitForSeconds (2f);
		yield return StartCoroutine (screenController.FadeBlack (1f));
		// While the screen is black, this hides the intro text and picks the loading sprite. Any
		// language other than "PT" uses the English assets.
		if (LanguageController.currentLanguage == "PT") {
			introTextPT.color = new Color (introTextPT.color.r, introTextPT.color.g, introTextPT.color.b, 0f);
			loadText.sprite = ptLoadSprite;
		} else {
			introTextUK.color = new Color (introTextUK.color.r, introTextUK.color.g, introTextUK.color.b, 0f);
			loadText.sprite = enLoadSprite;
		}
		// Clear hides the splash image, so the loading view shows after the fade-in.
		currentSplashscreen.color = Color.clear;
		// Started without waiting, so the loading text blinks during the fade-in; Start stops it.
		blinkLoading = BlinkLoadingText ();
		StartCoroutine (blinkLoading);
		yield return StartCoroutine (screenController.FadeBlack (0f));
	}

	public void ChangeLanguage(string langCode){
		LanguageController.instance.SetLanguage (langCode);
	}

	// Update is called once per frame
	void Update () {
	
	}
}
