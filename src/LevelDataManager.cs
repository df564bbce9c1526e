/*
 * Persistent singleton that parses the "ZuperInSpace" XML resource into ZuperLevel records keyed
 * by level number. Each record also gets the player's saved best score and stars from PlayerPrefs.
 * Parsing runs as a coroutine started in Awake and yields between reads, so levelList fills over
 * several frames. A second instance destroys itself, leaving the first one and its data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelDataManager : MonoBehaviour {

	public const string CURRENT_LEVEL_PREF = "CURRENT_LEVEL";
	public const string MAX_LEVEL_PREF = "MAX_LEVEL";
	/// <summary>
	/// This is a suffix, not a full key: level 3's stars are saved under "3_STARS", and
	/// BEST_SCORE_PREF works the same way.
	/// </summary>
	public const string LEVEL_STARS_PREF = "_STARS";
	public const string TOTAL_STARS_PREF = "TOTAL_STARS";
	public const string NEXT_PRESSED_PREF = "NEXT_PRESSED";
	public const string TUTORIAL_PLAYER_PREF = "TUTORIAL_PLAYER";
	public const string WRONG_PRESSED_PREF = "WRONG_PRESSED";
	public const string BEST_SCORE_PREF = "_BEST_SCORE";

	public static LevelDataManager instance;

	/// <summary>
	/// Handle to the parsing coroutine; code that needs the full levelList can yield on it.
	/// </summary>
	public Coroutine loadingRoutine;

	/// <summary>
	/// Keyed by ZuperLevel.name, so two levels with the same Name make the Add below throw.
	/// </summary>
	public Dictionary<int,ZuperLevel> levelList = new Dictionary<int, ZuperLevel>();

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);

			loadingRoutine = StartCoroutine(ReadXMLData());
		}
		else
		{
			Destroy(gameObject);
		}

	}

	public IEnumerator ReadXMLData()
	{
		TextAsset xmlFile = Resources.Load("ZuperInSpace") as TextAsset;

		TinyXmlReader reader = new TinyXmlReader(xmlFile.text);

		while (reader.Read())
		{
			// Only an opening "Level" tag starts a record; each matching child tag below fills one
			// field, and other tags are ignored.
			if(reader.tagName == "Level" && reader.isOpeningTag)
			{
				ZuperLevel currentLevel = new ZuperLevel();

				while (reader.Read ("Level"))
				{				

					if (reader.isOpeningTag && reader.tagName == "Name")
					{
						currentLevel.name = int.Parse(reader.content.Trim());
					}
					else if(reader.isOpeningTag && reader.tagName == "TotalAliens")
					{
						currentLevel.totalAliens = int.Parse(reader.content.Trim());
					}
					else if (reader.isOpeningTag && reader.tagName == "TotalSounds")
					{
						// Semicolon-separated counts, one per stage. For example, "3;4;5" gives
						// totalStages 3 and soundsPerStage {3,4,5}, yielding a frame after each
						// number.
						string[] sounds = reader.content.Trim().Split(';');
						currentLevel.totalStages = sounds.Length;

						currentLevel.soundsPerStage=new int[sounds.Length];

						for(int i=0;i<sounds.Length;i++)
						{
							currentLevel.soundsPerStage[i] = int.Parse(sounds[i]);
							yield return null;
						}

					}
					else if (reader.isOpeningTag && reader.tagName == "SpecialWeapons")
					{
						// The content has the form "types-percentages", each a semicolon list
						// paired by position. For example, "1;2-50;25" gives type 1 at 0.5 and
						// type 2 at 0.25. Non-empty content must contain both parts. Empty content
						// leaves specialWeaponList null.
						string[] weapons = reader.content.Trim().Split(new char[] {'-'}, System.StringSplitOptions.RemoveEmptyEntries);

						if(weapons.Length != 0)
						{
							string[] types = weapons[0].Split(';');
							string[] percentages = weapons[1].Split(';');

							int count = 0;
							currentLevel.specialWeaponList = new List<ZuperLevel.SpecialWeapon>();

							foreach(string type in types)
							{
								ZuperLevel.SpecialWeapon specialWeapon = new ZuperLevel.SpecialWeapon();
								specialWeapon.type = (SpecialWeaponsType)int.Parse(type.Trim());
								specialWeapon.percent = float.Parse(percentages[count].Trim())/100;

								// The range check follows the enum's declared order, so every type
								// from V1 through V4 inclusive is marked as a sound variation.
								if(specialWeapon.type >= SpecialWeaponsType.V1 && specialWeapon.type <= SpecialWeaponsType.V4)
								{
									specialWeapon.soundVariation = true;
								}

								currentLevel.specialWeaponList.Add(specialWeapon);

								count++;
							}
						}
					}
					else if(reader.isOpeningTag && reader.tagName == "IsRandom")
					{
						currentLevel.isRandom = bool.Parse(reader.content.Trim());
					}
					else if(reader.isOpeningTag && reader.tagName == "IsTutorial")
					{
						currentLevel.isTutorial = bool.Parse(reader.content.Trim());
					}
					else if (reader.isOpeningTag && reader.tagName == "Planet")
					{
						// The same number picks the map path, for example "planets/Mapa_P2", and a
						// shadow colour for planets 1 to 10. Any other number leaves shadowColor
						// at the default all-zero Color.
						currentLevel.planet = int.Parse(reader.content.Trim());
						currentLevel.planetPath = "planets/Mapa_P" + reader.content.Trim();

						switch(int.Parse(reader.content.Trim()))
						{
							case 1: currentLevel.shadowColor = new Color(152f/255f, 68f/255f,   11f/255f); break;//P1
							case 2: currentLevel.shadowColor = new Color(4f/255f,  109f/255f,   80f/255f); break;//P2
							case 3: currentLevel.shadowColor = new Color(158f/255f, 6f/255f,   138f/255f); break;//P3
							case 4: currentLevel.shadowColor = new Color(59f/255f, 142f/255f, 185f/255f); break;//P4
							case 5: currentLevel.shadowColor = new Color(220f/255f, 153f/255f,  8f/255f); break;//P5
							case 6: currentLevel.shadowColor = new Color(184f/255f, 185f/255f,  0f/255f); break;//P6
							case 7: currentLevel.shadowColor = new Color(248f/255f, 140f/255f, 188f/255f); break;
							case 8: currentLevel.shadowColor = new Color(11f/255f, 101f/255f, 214f/255f); break;
							case 9: currentLevel.shadowColor = new Color(212f/255f, 133f/255f,  6f/255f); break;
							case 10: currentLevel.shadowColor = new Color(146f/255f, 29f/255f,  34f/255f); break;
						}
					}
					else if(reader.isOpeningTag && reader.tagName == "StarsToUnlock")
					{
						currentLevel.starsToUnlock = int.Parse(reader.content.Trim());
					}
					else if(reader.isOpeningTag && reader.tagName == "IsMidBoss")
					{
						currentLevel.isMidBoss = bool.Parse(reader.content.Trim());
					}
					else if(reader.isOpeningTag && reader.tagName == "IsBoss")
					{
						currentLevel.isBoss = bool.Parse(reader.content.Trim());
					}

				}
				// Both reads fall back to 0 when the player has no saved value for this level.
				currentLevel.scoreAchieved = PlayerPrefs.GetInt(currentLevel.name+BEST_SCORE_PREF,0);
				currentLevel.starsAchieved = PlayerPrefs.GetInt(currentLevel.name + LEVEL_STARS_PREF,0);

				levelList.Add(currentLevel.name,currentLevel);
			}

			// Yields one frame after each top-level read, spreading the parse across frames.
			yield return null;
		}
		
	}
	

}

/// <summary>
/// Plain data record filled by ReadXMLData; name is the level number, used as the dictionary key
/// and as the PlayerPrefs key prefix.
/// </summary>
public class ZuperLevel
{
	public int name;
	public int totalAliens;
	public int totalStages;

	public int[] soundsPerStage;

	public List<SpecialWeapon> specialWeaponList;

	public bool isRandom;
	public bool isTutorial;
	public bool isMidBoss;
	public bool isBoss;

	public int starsToUnlock;
	public int starsAchieved;
	public int scoreAchieved;

	public string planetPath;
	public int planet;
	public Color shadowColor;

	/// <summary>
	/// percent is a fraction from the XML value divided by 100, so 50 becomes 0.5.
	/// </summary>
	public class SpecialWeapon
	{
		public bool soundVariation;
		public float percent;
		public SpecialWeaponsType type;
	}
}
