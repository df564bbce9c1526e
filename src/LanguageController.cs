using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Persistent singleton that maps tags to text for the current language, read from a
/// semicolon-separated file.
/// </summary>
public class LanguageController : MonoBehaviour {

	//A static field allows you to access its value without an instance of the class to which it belongs. 
	public static string currentLanguage;
	public TextAsset translationFile;

	//Dictionary: map of Tags and their translation, defined by the current language
	private Dictionary<string, string> translation_list = new Dictionary<string, string>();

	//Creates a Singleton
	public static LanguageController instance = null;

	/// <summary>
	/// Awake is called when the script instance is being loaded.
	/// </summary>
	private void Awake()
	{
		//Check if singleton exists, if not, create it.
		if (instance == null)
		{
			//Link static intanceto this
			instance = this;

			//Do not destroy instance between scenes.
			DontDestroyOnLoad(gameObject);

			//Initialize language
			Fill_Translation();
		}
		else
		{
			// A copy created by reloading a scene destroys itself, so the first instance and its
			// dictionary are kept.
			Destroy (gameObject);
		}
	}

	public void SetLanguage(string language)
	{
		currentLanguage = language;
		Fill_Translation();
	}

	/// <summary>
	/// Get the content of a file, form set for Mac and Windows, fill the dictionary
	/// </summary>
	public void Fill_Translation()
	{
		//Clear the dictionary to put new elements after
		translation_list.Clear();
		
		//Reading the text file, way for Unix and Windows: "\n" for the first, "\r\n" for the second
		string[] lines = translationFile.text.Split(new string[] { "\n", "\r\n"}, System.StringSplitOptions.RemoveEmptyEntries); //Delete All empty or blank lines
		
		//Looking for which column is the one of the current language
		string[] languages = lines[0].Split(';');
		// The header row gives the columns; the last header matching currentLanguage wins.
		int colum = -1;
		for(int j=0 ; j<languages.Length ; j++)
		{      
			if(languages[j].Trim() == currentLanguage) //Current language
				colum = j;
		}
		//If the language is not found, the dictionary stays empty
		if(colum == -1)
		{
			return;
		}
		//Serach on each line
		for(int i=1 ; i<lines.Length ; i++)
		{
			// Every data line needs as many fields as the language column; otherwise the index
			// throws. A repeated tag makes Add throw.
			string[] sentence = lines[i].Split(';');
			translation_list.Add(sentence[0], sentence[colum]);		//Filling the dictionary
		}	
	}
	
	
	/// <summary>
	/// Get the text in the language of the current tag
	/// </summary>
	/// <returns>The translation.</returns>
	/// <param name="tag">String of the Tag to have the text</param>
	public string Get_Translation(string tag)
	{
		//Get the text the tag leads to
		string result;
		// Callers get null for an unknown tag or an unknown language.
		if(translation_list.TryGetValue (tag, out result))		//Tag found
			return result;
		return null;	//Tag not found
	}
	
}
