using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class IngameEyesController : MonoBehaviour 
{
	// Use this for initialization
	void Start () {
		StartCoroutine(REM());
	}

	/// <summary>
	/// Blinks forever: the eyes stay open 6 to 10 seconds, then the closed-eye image shows for 0.1
	/// to 0.5 seconds.
	/// </summary>
	IEnumerator REM()
	{
		Image eye = GetComponent<Image>();
		
		while(true)
		{
			//normal
			yield return new WaitForSeconds(Random.Range(6.0f,10.0f));

			//eyes closed
			eye.enabled = true;
			//brief
			yield return new WaitForSeconds(Random.Range(0.1f,0.5f));
			
			//eyes opened
			eye.enabled = false;
		}
	}

	// Update is called once per frame
	void Update () {
	
	}
}
