// The engine's part: builds each scene as the engine would load it, steps frames and reads typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	static Dictionary<string, GameObject> made = new Dictionary<string, GameObject>();

	public static void Main(string[] args)
	{
		// The first command-line argument names the starting scene; without one the program starts
		// at "_Main".
		Start(args.Length > 0 ? args[0] : "_Main");
		string line;
		// Reading ends at the end of input or once Application.Quit has set Engine.quit, so any
		// command after a quit is never read.
		while (!Engine.quit && (line = Console.ReadLine()) != null)
			Run(line);
	}

	/// <summary>
	/// Sets up a fresh run. Engine.Reset must come first so objects and coroutines from an earlier
	/// run don't carry over. Build is installed before the load is queued, because the engine calls
	/// it when the load happens.
	/// </summary>
	public static void Start(string scene)
	{
		Engine.Reset();
		Engine.sceneBuilder = Build;
		// LoadLevel only queues the scene name. The Frame call then destroys the old roots, calls
		// Build and runs Awake at the end of that frame, so Start and Update first run on the next
		// frame.
		Application.LoadLevel(scene);
		Engine.Frame();
	}

	public static void Run(string command)
	{
		// Splits at the first space only, so a path that contains spaces stays whole: "click
		// Canvas/My Button" gives "click" and "Canvas/My Button". Trim makes a blank line reach
		// the empty case.
		string[] words = command.Trim().Split(new char[] { ' ' }, 2);
		string argument = words.Length > 1 ? words[1] : string.Empty;
		switch (words[0])
		{
			case "wait":
				// Seconds are parsed with the invariant culture so "1.5" works in any locale;
				// Engine.Run rounds 1.5 / 0.02 to 75 frames.
				Engine.Run(float.Parse(argument, CultureInfo.InvariantCulture));
				break;
			case "click":
			case "show":
				// "show" with no path lists every root. "click" with no path, or any path
				// GameObject.Find misses, prints "no object" and does nothing.
				GameObject target = argument == string.Empty ? null : GameObject.Find(argument);
				if (target == null && (argument != string.Empty || words[0] == "click"))
					Console.WriteLine("no object " + argument);
				else if (words[0] == "click")
					Engine.Click(target);
				else
					foreach (GameObject root in target == null ? Engine.Roots() : new GameObject[] { target })
						Show(root.transform);
				break;
			case "tap":
				// Takes two numbers separated by one space as a screen position; Engine.Tap holds
				// the mouse down there for one frame.
				string[] xy = argument.Split(' ');
				Engine.Tap(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
				break;
			case "key":
				// The key name must match a KeyCode member exactly, as in "key Escape".
				Engine.Key((KeyCode)Enum.Parse(typeof(KeyCode), argument));
				break;
			case "load":
				Application.LoadLevel(argument);
				// One frame is run so the new scene is built before the next command is read.
				Engine.Frame();
				break;
			case "":
				break;
			default:
				Console.WriteLine("unknown command " + command);
				break;
		}
	}

	// One line an active object: its path, what it shows and where.
	static void Show(Transform t)
	{
		CanvasGroup group = t.GetComponent<CanvasGroup>();
		// An object is skipped with its whole subtree if it is inactive itself or its CanvasGroup
		// alpha is zero or below, because the recursion stops here.
		if (!t.gameObject.activeSelf || group != null && group.alpha <= 0f)
			return;
		string line = Engine.PathOf(t.gameObject);
		Text text = t.GetComponent<Text>();
		if (text != null && text.color.a > 0f)
			line += " \"" + text.text + "\"";
		Image image = t.GetComponent<Image>();
		if (image != null && image.enabled && image.color.a > 0f)
		{
			line += " image" + (image.sprite != null ? " " + image.sprite.name : string.Empty);
			// The channels add up to 4 only for opaque white, so any tint prints; opaque black
			// (0,0,0,1) gives " color 0,0,0,1".
			if (image.color.r + image.color.g + image.color.b + image.color.a < 4f)
				line += string.Format(CultureInfo.InvariantCulture, " color {0:0.##},{1:0.##},{2:0.##},{3:0.##}", image.color.r, image.color.g, image.color.b, image.color.a);
			// Fill is printed only for a partly filled image, such as a progress bar at 0.5.
			if (image.fillAmount < 1f)
				line += string.Format(CultureInfo.InvariantCulture, " fill {0:0.##}", image.fillAmount);
		}
		Button button = t.GetComponent<Button>();
		if (button != null)
			line += button.interactable ? " [button]" : " [button off]";
		// Only the x scale is compared and printed.
		if (t.localScale.x != 1f)
			line += string.Format(CultureInfo.InvariantCulture, " scale {0:0.##}", t.localScale.x);
		// World position is printed rounded to whole units.
		Console.WriteLine(line + string.Format(CultureInfo.InvariantCulture, " at {0:0},{1:0}", t.position.x, t.position.y));
		foreach (Transform child in t)
			Show(child);
	}

	// Makes the object at a path, and its parents, unless the scene has it, and gives its component T.
	static T Add<T>(string path, float x = 0f, float y = 0f) where T : Component
	{
		GameObject go;
		// Objects are looked up by their full path string, so a second call for "Canvas/Play"
		// reuses the object. Its position is set only when the object is first made, so
		// coordinates given later are ignored. "Canvas/Zuper" is made at 0,0 by
		// Add<MenuAnimationsController>, and the 100,1000 later passed to Click does not move it.
		if (!made.TryGetValue(path, out go))
		{
			int slash = path.LastIndexOf('/');
			made[path] = go = new GameObject(path.Substring(slash + 1));
			// Parents are made first by recursion: "Canvas/Aliens2/Holder1" makes "Canvas", then
			// "Canvas/Aliens2", then the holder. A path with no slash becomes a root.
			if (slash > 0)
				go.transform.SetParent(Add<Transform>(path.Substring(0, slash)), false);
			go.transform.localPosition = new Vector3(x, y, 0f);
		}
		// An existing component of type T is returned, so several calls on one path share one
		// component of each type: "Level" holds a single LevelManager, UIManager and
		// TutorialManager.
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	static Sprite Blank(string name)
	{
		// The sprite takes the texture's name, which is what Show prints after "image".
		return Sprite.Create(new Texture2D(1, 1) { name = name }, new Rect(0f, 0f, 1f, 1f), Vector2.one / 2f);
	}

	static AudioClip Clip(string name)
	{
		// 22050 samples at 44100 Hz make a half-second mono clip.
		return AudioClip.Create(name, 22050, 1, 44100, false);
	}

	static Image Picture(string path, float x, float y, string sprite = null)
	{
		Image image = Add<Image>(path, x, y);
		// Without a sprite name, the last path segment is used: "Canvas/Splash" gives "Splash".
		image.sprite = Blank(sprite ?? path.Substring(path.LastIndexOf('/') + 1));
		return image;
	}

	static Button Click(string path, float x, float y, Action call)
	{
		Picture(path, x, y);
		Button button = Add<Button>(path);
		// Each call adds one more listener, so clicking runs every action added to that path.
		button.onClick.AddListener(call);
		return button;
	}

	static Text Label(string path, float x, float y, string text = "")
	{
		Text label = Add<Text>(path, x, y);
		label.text = text;
		return label;
	}

	static ScreenController Black(string path)
	{
		ScreenController screen = Add<ScreenController>(path);
		// The ScreenController sits on the given object, but its image is always "Canvas/Black",
		// centred on the 1920x1080 screen.
		screen.blackScreen = Add<Image>("Canvas/Black", Screen.width / 2, Screen.height / 2);
		// Opaque black, so every screen starts covered until its controller fades it.
		screen.blackScreen.color = new Color(0f, 0f, 0f);
		return screen;
	}

	static GameObject Hide(Component component)
	{
		// Returns the GameObject so a hidden picture can be stored in a GameObject field in one
		// expression.
		component.gameObject.SetActive(false);
		return component.gameObject;
	}

	static void Build(string scene)
	{
		// Called by the engine once the old roots are gone. Clearing made lets each path be
		// created anew; a scene name not listed builds nothing.
		made.Clear();
		switch (scene)
		{
			case "_Main": BuildMain(); break;
			case "Intro": BuildIntro(); break;
			case "MainMenu": BuildMenu(); break;
			case "Gameplay Test": BuildLevel(); break;
			case "CellSelect": BuildCells(); break;
			case "SpeakTest": BuildSpeakTest(); break;
		}
	}

	static void BuildMain()
	{
		// LanguageController and LevelDataManager share the one "Managers" object. The translation
		// text comes from Resources/Translations.
		Add<LanguageController>("Managers").translationFile = Resources.Load<TextAsset>("Translations");
		Add<LevelDataManager>("Managers");
		SplashscreenManager splash = Add<SplashscreenManager>("Splash");
		splash.screenController = Black("Splash");
		splash.currentSplashscreen = Picture("Canvas/Splash", 960, 540);
		splash.splashScreens = new Sprite[] { Blank("Splash") };
		splash.introTextPT = Picture("Canvas/IntroPT", 960, 700);
		splash.introTextUK = Picture("Canvas/IntroEN", 960, 700);
		// Both intro texts start fully transparent.
		splash.introTextPT.color = splash.introTextUK.color = Color.clear;
		splash.loadText = Picture("Canvas/LoadText", 960, 300);
		splash.ptLoadSprite = Blank("LoadPT");
		splash.enLoadSprite = Blank("LoadEN");
		splash.loadingSprite = Blank("Loading");
		splash.loadingText = Label("Canvas/Loading", 960, 200);
		splash.buttons = Add<CanvasGroup>("Canvas/Languages");
		Click("Canvas/Languages/PT", 760, 400, () => splash.ChangeLanguage("PT"));
		Click("Canvas/Languages/EN", 1160, 400, () => splash.ChangeLanguage("EN"));
		splash.playParent = Add<Transform>("Canvas/PlayParent", 960, 300);
		Click("Canvas/PlayParent/Play", 0, 0, splash.StartGame);
		// The play button's parent starts hidden.
		Hide(splash.playParent);
	}

	static void BuildIntro()
	{
		IntroController intro = Add<IntroController>("Intro");
		intro.screenControl = Black("Intro");
		intro.introImage = Picture("Canvas/IntroImage", 960, 540);
	}

	static void BuildMenu()
	{
		Add<MenuManager>("MenuManager").screenController = Black("MenuManager");
		// Needs LevelDataManager.instance set and filled with levels when this scene is built. One
		// ship is made for each level key.
		foreach (int level in LevelDataManager.instance.levelList.Keys)
		{
			string ship = "Canvas/Map/Level" + level + "/Ship";
			// Ten ships to a row, 180 apart, with rows 150 apart: level 1 at 120,150, level 11 at
			// 120,300 and level 12 at 300,300.
			Add<ShipMovement>("Canvas/Map/Level" + level, 120 + (level - 1) % 10 * 180, 150 + (level - 1) / 10 * 150);
			MapShipController controller = Add<MapShipController>(ship);
			controller.level = level;
			Add<Animator>(ship);
			Picture(ship, 0, 0);
			Add<Button>(ship);
			Picture(ship + "/Stars", 0, -50);
			for (int s = 1; s <= 3; s++)
				Picture(ship + "/Stars/Star" + s, (s - 2) * 30, 0).enabled = false;
			// The lock button calls UnlockShip and starts hidden.
			Hide(Click(ship + "/Lock", 0, 0, controller.UnlockShip));
		}
		ShipTextController tips = Add<ShipTextController>("Canvas/Tips");
		tips.textObjs = new GameObject[4];
		for (int i = 0; i < tips.textObjs.Length; i++)
			tips.textObjs[i] = Label("Canvas/Tips/Tip" + i, 960, 1000, "Tip " + i).gameObject;
		// Only the first tip starts visible.
		for (int i = 1; i < tips.textObjs.Length; i++)
			tips.textObjs[i].SetActive(false);
		tips.starCountText = Label("Canvas/StarCount", 1800, 1000);
		MenuAnimationsController zuper = Add<MenuAnimationsController>("Canvas/Zuper");
		zuper.zuper = Add<Animator>("Canvas/Zuper");
		Click("Canvas/Zuper", 100, 1000, zuper.ZuperPressed);
	}

	/// <summary>
	/// Builds an alien as a root object named after its type, with its voices and parts, and
	/// registers it as a prefab.
	/// </summary>
	static GameObject AlienPrefab(AlienController.AlienType type)
	{
		string name = type.ToString();
		AlienController alien = Add<AlienController>(name);
		alien.alienType = type;
		alien.baseVoice = Clip(name);
		alien.variationVoice1 = Clip(name + "V1");
		alien.variationVoice2 = Clip(name + "V2");
		alien.variationVoice3 = Clip(name + "V3");
		alien.variationVoice4 = Clip(name + "V4");
		alien.monoVoice = Clip(name + "Mono");
		alien.vibrates = true;
		Add<Animator>(name);
		// The AudioSource starts on the base voice.
		Add<AudioSource>(name).clip = alien.baseVoice;
		Add<Animator>(name + "/Mouth");
		foreach (string part in new string[] { "Mouth", "AlienBase", "Exit", "Congrats", "Stabilizer", "Remover", "Glow", "Eyes", "Hypno" })
			Picture(name + "/" + part, 0, 0, name + part).enabled = part == "Mouth" || part == "AlienBase" || part == "Hypno";
		Add<IngameEyesController>(name + "/Eyes");
		made[name + "/Hypno"].SetActive(false);
		// Registering takes the alien and its children out of the scene's object list, so it is
		// neither updated nor shown and only serves as a prefab.
		Resources.Register("Prefabs/Prototype/Aliens/" + name, made[name]);
		return made[name];
	}

	static void BuildLevel()
	{
		Add<RectTransform>("Canvas").sizeDelta = new Vector2(Screen.width, Screen.height);
		LevelManager level = Add<LevelManager>("Level");
		UIManager ui = Add<UIManager>("Level");
		TutorialManager tutorial = Add<TutorialManager>("Level");
		level.screenController = Black("Level");
		level.planet = Picture("Canvas/Planet", 960, 540);
		level.shadow = Picture("Canvas/Shadow", 960, 200);
		// Holders are spread evenly across the width: for three aliens, x is 1920·1/4, 2/4 and
		// 3/4, giving 480, 960 and 1440.
		for (int count = 2; count <= 4; count++)
		{
			GameObject[] slots = new GameObject[count];
			for (int i = 0; i < count; i++)
			{
				Add<Transform>("Canvas/Aliens" + count + "/Holder" + (i + 1), Screen.width * (i + 1) / (count + 1), 500);
				slots[i] = Add<Animator>("Canvas/Aliens" + count + "/Holder" + (i + 1) + "/Slot").gameObject;
			}
			if (count == 2) level.alienList2 = slots;
			if (count == 3) level.alienList3 = slots;
			if (count == 4) level.alienList4 = slots;
		}
		// Each entry is stored at its type's numeric value.
		level.alienTutorialList = new GameObject[4];
		foreach (AlienController.AlienType type in Enum.GetValues(typeof(AlienController.AlienType)))
			level.alienTutorialList[(int)type] = AlienPrefab(type);
		Picture("Life", 0, 0);
		Picture("Life/LifeFront", 0, 0);
		// "Life" is registered as a prefab and also kept as lifePrefab.
		Resources.Register("Prefabs/Life", level.lifePrefab = made["Life"]);
		level.lifeParent = Add<Transform>("Canvas/Lives", 100, 1000);
		level.timeControl = Add<TimeController>("Canvas/Clock");
		level.timeControl.clockText = Label("Canvas/Clock", 1800, 1000, "00:00");
		foreach (string sound in new string[] { "ButtonPressed", "Fail", "Score", "BestScore" })
			Add<AudioSource>("Audio/" + sound).clip = Clip(sound);
		level.weaponIntroParent = Add<Transform>("Canvas/WeaponIntro", 960, 540);
		Add<Animator>("Canvas/WeaponIntro/Intro1");
		// The exit point is one screen width past the right edge.
		level.aliensExit = Add<Transform>("Canvas/AliensExit", Screen.width * 2, 500);
		level.greyMaterial = new Material();
		Image glass = Picture("Canvas/Glass", 960, 500);
		glass.rectTransform.sizeDelta = new Vector2(1600, 400);
		// The touch icon starts hidden; only its transform is handed over.
		Add<GlassTouchFeedback>("Canvas/Glass").glassTouchIcon = Hide(Picture("Canvas/GlassTouch", 0, 0)).transform;
		Add<LegacyAnimationUI>("Canvas/Legacy");
		Add<Animation>("Canvas/Legacy/Banner");
		Picture("Canvas/Legacy/Banner/Image", 960, 800);
		tutorial.finger = Picture("Canvas/Finger", 0, 0);
		Hide(tutorial.finger);

		ui.levelText = Label("Canvas/LevelNumber", 960, 1040);
		ui.progressText = Label("Canvas/Progress", 1500, 1000);
		ui.playButton = Click("Canvas/Play", 960, 540, level.PlayPressed).gameObject;
		ui.playButton.SetActive(false);
		ui.countdownText = Label("Canvas/Countdown", 960, 540);
		Hide(ui.countdownText);
		ui.progressFiller = Picture("Canvas/ProgressBar", 960, 940);
		ui.progressFiller.rectTransform.sizeDelta = new Vector2(800, 40);
		ui.redFiller = Picture("Canvas/ProgressBar/Red", 0, 0);
		ui.progressSeparators = new GameObject[10];
		for (int i = 0; i < ui.progressSeparators.Length; i++)
			ui.progressSeparators[i] = Hide(Picture("Canvas/ProgressBar/Separator" + (i + 1), 0, 0, "Separator"));
		ui.listenSign = Hide(Picture("Canvas/Listen", 960, 800));
		ui.helpButton = Click("Canvas/Help", 1800, 100, level.Help).gameObject;
		ui.helpCounterText = Label("Canvas/Help/Counter", 0, 0);
		Hide(ui.helpCounterText);
		Click("Canvas/Pause", 100, 100, level.PauseButtonPressed);
		Click("Canvas/PauseScreen/Resume", 960, 600, level.ResumeButtonPressed);
		Click("Canvas/PauseScreen/Quit", 960, 500, level.QuitButtonPressed);
		Click("Canvas/PauseScreen/Options", 960, 400, level.OptionsPressed);
		// The pause screen object already exists as the parent of its three buttons. Picture adds
		// its image, and hiding it hides the buttons too. The fail and end screens are made the
		// same way.
		ui.pauseScreenParent = Hide(Picture("Canvas/PauseScreen", 0, 0));
		ui.retryButton = Click("Canvas/FailScreen/Retry", 860, 400, level.RetryPressed);
		Click("Canvas/FailScreen/Replay", 1060, 400, level.ReplayPressed);
		ui.failScreen = Hide(Picture("Canvas/FailScreen", 0, 0));
		ui.scoreText = Label("Canvas/Score", 960, 1000, "0");
		ui.congrats = Hide(Picture("Canvas/Congrats", 960, 800));
		Click("Canvas/EndScreen/Home", 760, 300, level.HomePressed);
		Click("Canvas/EndScreen/Next", 1160, 300, level.NextPressed);
		ui.nextLock = Picture("Canvas/EndScreen/Lock", 1160, 400).gameObject;
		ui.endStars = new Image[3];
		for (int s = 0; s < 3; s++)
			(ui.endStars[s] = Picture("Canvas/EndScreen/Star" + (s + 1), 860 + s * 100, 700, "Star")).enabled = false;
		ui.endScreen = Hide(Picture("Canvas/EndScreen", 0, 0));
	}

	static void BuildCells()
	{
		CellsManager cells = Add<CellsManager>("CellsManager");
		cells.screenControl = Black("CellsManager");
		cells.cellNameList = new string[] { "Cell1", "Cell2", "Cell3" };
		cells.cellList = new GameObject[3];
		for (int i = 1; i <= 3; i++)
		{
			// A for loop shares one i across iterations, so each lambda needs its own copy;
			// capturing i would make every cell report 4.
			int cell = i;
			// Cells are placed at x 480, 960 and 1440.
			cells.cellList[i - 1] = Click("Canvas/Cell" + i, 480 * i, 540, () => cells.CellPressed(cell)).gameObject;
			Picture("Canvas/Cell" + i + "/Stars", 0, -150);
			for (int s = 1; s <= 3; s++)
				Picture("Canvas/Cell" + i + "/Stars/Star" + s, (s - 2) * 60, 0).color = new Color(0.2f, 0.2f, 0.2f);
		}
		cells.bottomScreenText = Label("Canvas/BottomText", 960, 100);
		Add<AudioSource>("Audio/ButtonPressed").clip = Clip("ButtonPressed");
		Click("Canvas/Back", 100, 1000, cells.BackButtonPressed);
	}

	static void BuildSpeakTest()
	{
		Add<Animator>("Holder");
		SpeakTest alien = Add<SpeakTest>("Holder/Alien");
		alien.alienType = SpeakTest.AlienType.Blue;
		alien.vibrates = true;
		Add<Animator>("Holder/Alien");
		Add<AudioSource>("Holder/Alien").clip = Clip("Blue");
		Add<Animator>("Holder/Alien/Mouth");
		Picture("Holder/Alien/Stabilizer", 0, 0).enabled = false;
		AudioPlay player = Add<AudioPlay>("Player");
		player.sounds = new AudioClip[] { Clip("Sound1"), Clip("Sound2"), Clip("Sound3") };
		Add<AudioSource>("Player");
		// "Player" already exists at 0,0 from Add<AudioPlay>, so the button gets its image there
		// and the 960,200 is ignored.
		Click("Player", 960, 200, player.PlayAudio);
	}
}
