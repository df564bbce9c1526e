using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class GlassTouchFeedback : MonoBehaviour {

	public  Transform glassTouchIcon;
	Image glassImage;

	Vector2 canvasSize;

	// Use this for initialization
	void Start () {
		glassImage = gameObject.GetComponent<Image>();
		canvasSize = GameObject.Find("Canvas").GetComponent<RectTransform>().sizeDelta;
	}
	
	// Update is called once per frame
	void Update () {
	 	if(Input.GetMouseButtonDown(0))
	 	{
	 		StartCoroutine(ShowTouch());
	 	}
	}

	IEnumerator ShowTouch()
	{
		Vector2 actualSize = GetActualSize(glassImage.rectTransform.sizeDelta);
		Vector2 topLeft = (Vector2)glassImage.transform.position-actualSize/2;

		// Each axis is offset by 15% of its own size, and the area is 85% of the size. For a 200x100
		// image centred at (500,300), the area covers x 430 to 600 and y 265 to 350.
		Rect glassRect = new Rect(topLeft.x+actualSize.x*0.15f,topLeft.y+actualSize.y*0.15f,actualSize.x*0.85f,actualSize.y*0.85f);

		if(glassRect.Contains(Input.mousePosition))
		{
			glassTouchIcon.gameObject.SetActive(true);

			glassTouchIcon.transform.position = new Vector3(Input.mousePosition.x,Input.mousePosition.y,glassTouchIcon.transform.position.z);

			yield return new WaitForSeconds(0.2f);

			glassTouchIcon.gameObject.SetActive(false);
		}
	}

	Vector2 GetActualSize(Vector2 sizeDelta)
	{
		// Converts canvas units to pixels by the canvas-to-screen ratio. With a 1080-wide canvas
		// on a 540-pixel screen, a 200-unit width becomes 100 pixels.
		return new Vector2(Screen.width*(sizeDelta.x/canvasSize.x),Screen.height*(sizeDelta.y/canvasSize.y));
	}
}
