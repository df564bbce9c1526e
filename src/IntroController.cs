/*
 * Intro screen: it starts fully black, fades in the intro image, waits for a mouse or touch press
 * flagged in Update, then fades back to black and loads "MainMenu".
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class IntroController : MonoBehaviour {
	
	public ScreenController screenControl;

	public Image introImage;

	bool screenPressed;

	void Awake()
	{
		screenControl.SetAlpha(1);
	}

	// Use this for initialization
	void Start () {
		StartCoroutine(PlayIntro());
	}

	IEnumerator PlayIntro()
	{
		introImage.color = Color.white;
		yield return StartCoroutine(screenControl.FadeBlack(0f));
		
		while(!screenPressed)
		{
			yield return null;
		}
  		screenPressed = false;
		
		yield return StartCoroutine(screenControl.FadeBlack(1f));
		Application.LoadLevel("MainMenu");
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetMouseButtonDown(0))
		{
			screenPressed = true;
		}
	}
}
