using UnityEngine;

/// <summary>
/// Plays the clips in sounds one by one, each call moving to the next.
/// </summary>
public class AudioPlay : MonoBehaviour 
{
 
	public AudioClip[] sounds;              // make array to store clips
	int audioCounter=0;                         // counter to play each sound in correct order
	 
	void Start () 
	{
	
	}
	
	public void PlayAudio() 
	{
		// The counter never wraps, so a call after the last clip throws.
		gameObject.GetComponent<AudioSource>().clip = sounds[audioCounter++];     // set clip from the array
		gameObject.GetComponent<AudioSource>().Play();                            // then play the clip
	}

	void Update()
	{
	
	}
 
}
