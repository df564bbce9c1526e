using UnityEngine;

/// <summary>
/// Holds stage settings only; Start and Update do nothing.
/// </summary>
public class StageManager : MonoBehaviour {

	public bool isRandom = true;
	public int totalSounds = 3;
	public int maxErrors = 2;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
