using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// The black image over each screen, faded in and out around scene loads.
/// </summary>
public class ScreenController : MonoBehaviour {

	public Image blackScreen;
	public float fadeTime = 0.5f;

	public void SetAlpha(float alpha){
		blackScreen.color = new Color (blackScreen.color.r, blackScreen.color.g, blackScreen.color.b, alpha);
	}

	public IEnumerator FadeBlack(float target){
		float start = blackScreen.color.a;
		float i = 0f;
		while (i < 1f) {
			i += Time.deltaTime/fadeTime;
			SetAlpha (Mathf.Lerp (start, target, i));
			yield return 0;
		}
	}
}
