/*
 * Bobs a UI element up and down around its starting anchored position, from downOffset to upOffset
 * and back, in a loop that never ends.
 */
using UnityEngine;
using System.Collections;

public class ShipMovement : MonoBehaviour {


	// Use this for initialization
	void Start () {
		StartCoroutine (StartMovement ());
	}

	public float upOffset = 7f, downOffset = -7f;

	IEnumerator StartMovement() {

		float i = 0.0f;
		bool movingUp = false;
		RectTransform rt = transform.GetComponent<RectTransform> ();
		float upValue = rt.anchoredPosition.y + upOffset;
		float downValue = rt.anchoredPosition.y + downOffset;
		rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, downValue);
		// Because the start fraction is random, each instance begins partway through its first
		// sweep.
		i = Random.Range (0f, 1f);
		while (i < 1f) {

			// Dividing by 3 makes one sweep take about three seconds.
			i += Time.deltaTime/3f;
			if(movingUp){
				rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, Mathf.Lerp(downValue, upValue, i));
			}else{
				rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, Mathf.Lerp(upValue, downValue, i));
			}
			// Resetting i to 0 keeps the while condition true, so the coroutine runs until its
			// object stops it.
			if(i >= 1f){
				movingUp = !movingUp;
				i = 0f;
			}
			yield return 0;
		}
	}

	// Update is called once per frame
	void Update () {
	
	}
}
