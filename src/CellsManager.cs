/*
 * Cell-select screen. On Start it lights earned stars, fades in from black and sets the bottom
 * text from the translation table. A cell or back press plays the button sound, fades to black,
 * then loads the cell's scene or "MainMenu". cellNameList and cellList are parallel arrays sharing
 * indices.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class CellsManager : MonoBehaviour {
	
	public ScreenController screenControl;

	AudioSource buttonPress;

	public string[] cellNameList;

	public GameObject[] cellList;

	//UI TEXT
	public Text bottomScreenText;

	void Awake()
	{
		buttonPress = GameObject.Find("Audio/ButtonPressed").GetComponent<AudioSource>();
	}

	// Use this for initialization
	void Start () {

		SetupStars();

		screenControl.SetAlpha(1);
		StartCoroutine(screenControl.FadeBlack(0f));

		bottomScreenText.text = LanguageController.instance.Get_Translation("CELLSELECT_SCREEN");
	}

	void SetupStars()
	{
		for(int i = 0; i < cellList.Length;i++)
		{
			// The saved count is read from "<cellName>_STARS" and is 0 when never saved.
			int starsAchieved = PlayerPrefs.GetInt(cellNameList[i] + "_STARS");
			Transform Stars = cellList[i].transform.FindChild("Stars");

			List<Image> starList = new List<Image>();
			starList.AddRange(Stars.GetComponentsInChildren<Image>());
			// GetComponentsInChildren also returns the parent's own Image, so it is removed. Only
			// the child stars are whitened, the first starsAchieved of them.
			starList.Remove(Stars.GetComponent<Image>());

			for(int j = 0; j < starsAchieved;j++)
			{
				starList[j].color = Color.white;
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void PlaySound(AudioSource soundSource)
	{
		soundSource.Play();
	}

	public void CellPressed(int cellID)
	{
		PlaySound(buttonPress);
		StartCoroutine(LoadCell(cellID));
	}

	IEnumerator LoadCell(int cellID)
	{
		// Yielding on the nested coroutine waits for the fade to finish before the scene load.
		yield return StartCoroutine(screenControl.FadeBlack(1f));
		// cellID is 1-based: cell 1 loads cellNameList[0].
		Application.LoadLevel(cellNameList[cellID-1]);
	}

	public void BackButtonPressed()
	{
		PlaySound(buttonPress);
		StartCoroutine(LoadShipSelect());
	}

	IEnumerator LoadShipSelect()
	{
		yield return StartCoroutine(screenControl.FadeBlack(1f));
		Application.LoadLevel("MainMenu");
	}

}
