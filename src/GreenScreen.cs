using UnityEngine;

/// <summary>
/// Holds no behaviour; it only marks a GameObject.
/// </summary>
public class GreenScreen : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
