/*
 * Drives one clickable alien. On a press that isn't blocked, it plays the current voice clip with
 * matching mouth (and optionally body) animation triggers, plays the parent's press animation, and
 * reports itself to the level manager through CheckStage. The Set methods swap the voice clip
 * among a base clip, four variations and a mono clip. Choosing mono also switches the mouth
 * animator to its sad variant. SetLevelController must be called before the first click, because
 * OnMouseDown reads levelManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AlienController : MonoBehaviour 
{
	public enum AlienType
	{
		Green=0,
		Red,
		Blue,
		Yellow
	}

	public AlienType alienType;

	AudioSource voice;
	public AudioClip baseVoice;
	public AudioClip variationVoice1;
	public AudioClip variationVoice2;
	public AudioClip variationVoice3;
	public AudioClip variationVoice4;
	public AudioClip monoVoice;

	public bool isLocked;
	
	Animator animator;
	public bool vibrates;
	LevelManager levelManager;
	
	//MouthStuff
	Animator mouthAnim;
	public Sprite sadMouth;
	public Sprite baseMouth;
	bool playing;
	Image mouth;
	
	string triggerName="Speak";

	public float fill = 1;	

	void Awake()
	{
		animator = gameObject.GetComponent<Animator>();
		// Both the mouth Animator and Image come from a child named "Mouth", so the prefab needs
		// that child.
		mouthAnim = transform.FindChild("Mouth").GetComponent<Animator>();
		voice = gameObject.GetComponent<AudioSource>();
		mouth = transform.FindChild("Mouth").GetComponent<Image>();
	}

	public void SetLevelController(LevelManager levelManager)
	{
		this.levelManager = levelManager;
	}

	public void SetSound(AudioClip audioClip)
	{
		voice.clip = audioClip;
	}
	
	public void OnMouseDown() 
	{
		// && binds tighter than ||, so the press is ignored when input is locked outside a
		// tutorial, or whenever this alien is locked.
		if(levelManager.LockInput && !levelManager.isTutorial || isLocked)
			return;
		
		StartCoroutine(ActivateVoice());
		transform.parent.GetComponent<Animator>().SetTrigger("Pressed");	
		levelManager.CheckStage(this);
		
	}
	
	public void OnMouseUp()
	{
		transform.parent.GetComponent<Animator>().SetTrigger("Normal");
	}
	
	public IEnumerator ActivateVoice()
	{
		playing=true;
		// Builds the trigger name as "Speak" plus the colour, so a Red alien gives "SpeakRed", or
		// "SpeakRedSad" while the mono clip is set.
		string baseTrigger = triggerName;

		switch(alienType)
		{
			case AlienType.Blue:
				baseTrigger+= "Blue";
			break;
			case AlienType.Red:
				baseTrigger+= "Red";
			break;
			case AlienType.Green:
				baseTrigger+= "Green";
			break;
			case AlienType.Yellow:
				baseTrigger+= "Yellow";
			break;
		}

		if(vibrates)
		{
			//wiggle only if it's not locked
			Transform stabilizer = transform.FindChild("Stabilizer");
			// The body animation runs only while the "Stabilizer" child's Image is disabled.
			if(stabilizer.GetComponent<Image>().enabled == false)
			{
				animator.SetTrigger(baseTrigger);
			}	
		}
		if(voice.clip == monoVoice)
		{
			//this is ugly, but simple~
			baseTrigger+="Sad";
		}

	    mouthAnim.SetTrigger(baseTrigger);
		voice.Play();
		// playing stays true for the clip's full length before it is cleared.
		yield return new WaitForSeconds(voice.clip.length);
		playing=false;
	}

	public void SetVoiceVariation1(bool show)
	{
		voice.clip = (show)?variationVoice1:baseVoice;
	}

	public void SetVoiceVariation2(bool show)
	{
		voice.clip = (show)?variationVoice2:baseVoice;
	}

	public void SetVoiceVariation3(bool show)
	{
		voice.clip = (show)?variationVoice3:baseVoice;
	}

	public void SetVoiceVariation4(bool show)
	{
		voice.clip = (show)?variationVoice4:baseVoice;
	}

	public void SetVoiceMono(bool show)
	{
		voice.clip = (show)?monoVoice:baseVoice;

		// The mouth animator's "NormalBase" bool is false exactly when the mono clip is active.
		if(voice.clip == monoVoice)
			mouthAnim.SetBool("NormalBase",false);
		else
			mouthAnim.SetBool("NormalBase",true);
		
	}

	public void SetHypnoEffect()
	{
		transform.FindChild("Hypno").gameObject.SetActive(true);
	}
	
	void LateUpdate()
	{

	}
}
