/*
 * Makes a clickable alien play its voice clip. Each click fires a colour-named trigger on the
 * mouth animator and, under some conditions, on the body animator. Presses also tell the parent
 * animator to show the button states.
 */
using UnityEngine;
using System.Collections;

public class SpeakTest : MonoBehaviour {
	public enum AlienType{
		Green,Red,Blue,Yellow
	}
	public AlienType alienType;
	AudioSource voice;
	public bool isLocked;
	Animator animator;
	public float fill = 1f;
	public bool vibrates;
	LevelManager levelManager;
	Animator mouthAnim;

	void Awake(){
		animator = gameObject.GetComponent<Animator>();
		// The object must have a child named "Mouth" with an Animator, or Awake fails.
		mouthAnim = transform.FindChild("Mouth").GetComponent<Animator>();
		voice = gameObject.GetComponent<AudioSource>();
	}

	public void OnMouseDown(){
		StartCoroutine (ActivateVoice ());
		transform.parent.GetComponent<Animator> ().SetTrigger ("Pressed");
	}

	public void OnMouseUp(){
		transform.parent.GetComponent<Animator> ().SetTrigger ("Normal");
	}
	
	public IEnumerator ActivateVoice(){
		string triggerName = "Speak";
		// For example, AlienType.Red gives the trigger "SpeakRed", used on both animators.
		switch (alienType) {
		case AlienType.Blue:
			triggerName += "Blue";
			break;
		case AlienType.Red:
			triggerName += "Red";
			break;
		case AlienType.Green:
			triggerName += "Green";
			break;
		case AlienType.Yellow:
			triggerName += "Yellow";
			break;
		}
		if (vibrates) {
			Transform stabilizer = transform.FindChild ("Stabilizer");
			// The body animates only when vibrates is set and the Stabilizer child's Image is
			// disabled.
			if (!stabilizer.GetComponent<UnityEngine.UI.Image> ().enabled) {
				animator.SetTrigger (triggerName);
			}
		}
		mouthAnim.SetTrigger (triggerName);
		voice.Play ();
		// The wait does nothing after it, and OnMouseDown does not wait for the coroutine.
		yield return new WaitForSeconds (voice.clip.length);
	}

}
