/*
 * Drives the game end to end through the Game helper, which reroutes the console, clears the saved
 * prefs and singletons, and fails a test on disposal if any "[error]" line was printed. Most tests
 * write PlayerPrefs keys first, so the scene they load starts from a known player state. They then
 * send text commands (click, tap, key, load, wait) and check three things: the printed lines, the
 * state of objects found by their hierarchy paths, and the prefs saved afterwards. Alien sequences
 * are read back with Heard, which parses the sound lines printed since the last Tap, and are
 * replayed with Repeat or deliberately missed with OtherAlien. The tests share engine and console
 * state, so they depend on the assembly-wide switch that stops them running in parallel.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameTests
{
	/// <summary>
	/// Gives the other alien of a pair by swapping Holder1 and Holder2, as
	/// "Aliens3/Holder1/Slot/Alien" to "Aliens3/Holder2/Slot/Alien"; a path holding neither name
	/// comes back unchanged.
	/// </summary>
	static string OtherAlien(string path)
	{
		return path.Contains("Holder1") ? path.Replace("Holder1", "Holder2") : path.Replace("Holder2", "Holder1");
	}

	/// <summary>
	/// GameObject.Find only returns objects that are active in the hierarchy, so this is false both
	/// for missing objects and for hidden ones.
	/// </summary>
	static bool Shown(string path)
	{
		return GameObject.Find(path) != null;
	}

	[Fact]
	public void SplashLoadsTheDataAndPlayOpensTheMap()
	{
		using (Game game = new Game())
		{
			// The splash is checked at two points. At 4 seconds the tapped language is already
			// current while Play is still hidden. By 7 seconds in total a line holding only 58 has
			// been printed, and Game.Load relies on the same 7-second wait.
			Program.Start("_Main");
			game.Run("click PT", "wait 4");
			Assert.Equal("PT", LanguageController.currentLanguage);
			Assert.False(Shown("PlayParent/Play"));
			game.Run("wait 3");
			Assert.Contains("\n58\n", game.Output);
			// A 0.1-second wait is enough for the map scene to be the last line printed.
			game.Run("click PlayParent/Play", "wait 0.1");
			Assert.EndsWith("[scene] MainMenu\n", game.Output);
		}
	}

	[Fact]
	public void IntroWaitsForATapThenOpensTheMap()
	{
		using (Game game = new Game())
		{
			// Load already waited 0.6 seconds; two more show that the intro does not move on by
			// itself, and a tap anywhere (here at 10,10) is what leaves it.
			game.Load("Intro");
			game.Run("wait 2");
			Assert.EndsWith("[scene] Intro\n", game.Output);
			game.Run("tap 10 10", "wait 0.6");
			Assert.EndsWith("[scene] MainMenu\n", game.Output);
		}
	}

	[Fact]
	public void TranslationFollowsTheChosenLanguage()
	{
		using (Game game = new Game())
		{
			game.Load("_Main", "PT");
			LanguageController language = LanguageController.instance;
			Assert.Equal("A carregar...", language.Get_Translation("LOADING_TEXT"));
			// An unknown tag gives null. Switching to FR, which has no entry for a tag that EN and
			// PT both have, also gives null, so no fallback to another language is expected.
			Assert.Null(language.Get_Translation("NO_SUCH_TAG"));
			language.SetLanguage("EN");
			Assert.Equal("Loading...", language.Get_Translation("LOADING_TEXT"));
			language.SetLanguage("FR");
			Assert.Null(language.Get_Translation("LOADING_TEXT"));
		}
	}

	[Fact]
	public void LevelDataReadsTheShippedLevels()
	{
		using (Game game = new Game())
		{
			game.Load("_Main");
			Dictionary<int, ZuperLevel> levels = LevelDataManager.instance.levelList;
			Assert.Equal(58, levels.Count);
			// Level 3 is expected to grow by one sound per stage, from 3 to 4 to 5. The
			// growing-levels test below relies on this.
			Assert.Equal(new int[] { 3, 4, 5 }, levels[3].soundsPerStage);
			ZuperLevel.SpecialWeapon weapon = levels[6].specialWeaponList[0];
			Assert.Equal(SpecialWeaponsType.Monochrome, weapon.type);
			// Compared to four decimal places, so float parsing error in the shipped value does
			// not fail the test.
			Assert.Equal(0.36f, weapon.percent, 4);
			Assert.False(weapon.soundVariation);
			Assert.Equal(SpecialWeaponsType.V1, levels[14].specialWeaponList[0].type);
			Assert.True(levels[14].specialWeaponList[0].soundVariation);
			Assert.Equal("planets/Mapa_P2", levels[4].planetPath);
			// The expected channels are 4, 109 and 80 divided by 255, so the data's colour values
			// are read as 0 to 255 and scaled to 0 to 1.
			Assert.Equal(new Color(4f / 255f, 109f / 255f, 80f / 255f), levels[4].shadowColor);
			Assert.True(levels[1].isTutorial);
		}
	}

	[Fact]
	public void EachPlanetShowsItsImageAndShadowButABossLevelKeepsItsOwn()
	{
		using (Game game = new Game())
		{
			game.Load("_Main");
			Dictionary<int, ZuperLevel> levels = LevelDataManager.instance.levelList;
			// One level per planet and level 20 are loaded in turn with no wait. A boss level must
			// show the sprite named Planet and a white shadow; any other level shows its planet's
			// sprite and its own shadow colour.
			foreach (int level in new int[] { 1, 4, 8, 11, 18, 25, 32, 39, 46, 52, 20 })
			{
				PlayerPrefs.SetInt("CURRENT_LEVEL", level);
				game.Run("load Gameplay Test");
				string planet = levels[level].isBoss ? "Planet" : "Mapa_P" + levels[level].planet;
				Assert.Equal(planet, Game.Get<Image>("Canvas/Planet").sprite.name);
				Assert.Equal(levels[level].isBoss ? Color.white : levels[level].shadowColor, Game.Get<Image>("Canvas/Shadow").color);
			}
			// Across all levels exactly ten different planet numbers are expected.
			Assert.Equal(10, levels.Values.Select(l => l.planet).Distinct().Count());
		}
	}

	[Fact]
	public void ShipMapShowsStarsAndLocksShipsByStarsAndProgress()
	{
		using (Game game = new Game())
		{
			game.Load("_Main");
			PlayerPrefs.SetInt("TUTORIAL_PLAYER", 1);
			// The prefs are written after the splash, but before the map loads, so that the map
			// reads them when it starts.
			PlayerPrefs.SetInt("1_STARS", 2);
			PlayerPrefs.SetInt("TOTAL_STARS", 2);
			PlayerPrefs.SetInt("MAX_LEVEL", 2);
			game.Run("load MainMenu", "wait 0.1");
			// Two saved stars for level 1 light Star2 but not Star3.
			Assert.True(Game.Get<Image>("Level1/Ship/Stars/Star2").enabled);
			Assert.False(Game.Get<Image>("Level1/Ship/Stars/Star3").enabled);
			// With MAX_LEVEL 2 the second ship opens while the third stays locked and shows its
			// Lock.
			Assert.True(Game.Get<Button>("Level2/Ship").interactable);
			Assert.False(Game.Get<Button>("Level3/Ship").interactable);
			Assert.True(Shown("Level3/Ship/Lock"));

			PlayerPrefs.SetInt("MAX_LEVEL", 58);
			game.Run("load MainMenu", "wait 0.1");
			// With MAX_LEVEL 58 but only 2 stars in total, level 3 opens and level 5 does not, so
			// stars limit the map as well as progress.
			Assert.True(Game.Get<Button>("Level3/Ship").interactable);
			Assert.False(Game.Get<Button>("Level5/Ship").interactable);

			for (int level = 1; level <= 10; level++)
				PlayerPrefs.SetInt(level + "_STARS", 3);
			PlayerPrefs.SetInt("TOTAL_STARS", 30);
			PlayerPrefs.SetInt("MAX_LEVEL", 11);
			game.Run("load MainMenu", "wait 0.1");
			// With 30 stars and MAX_LEVEL 11, level 15 opens while level 18 stays shut, so enough
			// stars can open ships past MAX_LEVEL.
			Assert.True(Game.Get<Button>("Level15/Ship").interactable);
			Assert.False(Game.Get<Button>("Level18/Ship").interactable);

			// Clicking a lock is expected to open that ship and raise MAX_LEVEL to 58.
			game.Run("click Level18/Ship/Lock");
			Assert.True(Game.Get<Button>("Level18/Ship").interactable);
			Assert.Equal(58, PlayerPrefs.GetInt("MAX_LEVEL"));
		}
	}

	[Fact]
	public void ChoosingAShipFadesToBlackAndPlaysItsLevel()
	{
		using (Game game = new Game())
		{
			game.Load("_Main");
			PlayerPrefs.SetInt("TUTORIAL_PLAYER", 1);
			PlayerPrefs.SetInt("TOTAL_STARS", 10);
			PlayerPrefs.SetInt("MAX_LEVEL", 58);
			game.Run("load MainMenu", "wait 0.6");
			// The fade is sampled three times. It is clear before the click, at 0.5 to 0.9 alpha
			// 0.3 seconds after, and it has moved to the gameplay scene 0.3 seconds later.
			Assert.Equal(0f, Game.Get<Image>("Canvas/Black").color.a);
			game.Run("click Level7/Ship", "wait 0.3");
			Assert.InRange(Game.Get<Image>("Canvas/Black").color.a, 0.5f, 0.9f);
			game.Run("wait 0.3");
			Assert.EndsWith("[scene] Gameplay Test\n", game.Output);
			Assert.Equal(7, PlayerPrefs.GetInt("CURRENT_LEVEL"));
			game.Run("wait 0.1");
			Assert.Equal("7", Game.Get<Text>("Canvas/LevelNumber").text);
			// Level 7 is expected to use the three-alien layout.
			Assert.Equal(3, GameObject.Find("Canvas/Aliens3").GetComponentsInChildren<AlienController>().Length);
		}
	}

	[Fact]
	public void ANewPlayerIsSentToTheTutorialAndTheFingerGuidesIt()
	{
		using (Game game = new Game())
		{
			// TUTORIAL_PLAYER is never set here, so the map sends the player straight on to the
			// tutorial level within a second.
			game.Load("MainMenu");
			game.Run("wait 1");
			Assert.EndsWith("[scene] Gameplay Test\n", game.Output);
			Assert.True(Game.Get<LevelManager>("Level").isTutorial);
			game.Run("wait 0.6", "click Canvas/Play");
			for (int tap = 0; tap < 3; tap++)
			{
				Vector3 finger = GameObject.Find("Canvas/Finger").transform.position;
				// The finger's x picks the alien to tap: left of 960 is the first holder,
				// otherwise the second.
				game.Tap(finger.x < 960 ? "Holder1/Slot/Alien" : "Holder2/Slot/Alien");
			}
			Assert.False(Shown("Canvas/Finger"));
			// The first alien must be seen locked on at least one frame before input opens again.
			// TUTORIAL_PLAYER stays 0 until the four-sound stage is repeated, and only then
			// becomes 1.
			Assert.True(game.WaitForTurn(() => GameObject.Find("Holder1/Slot/Alien").GetComponent<AlienController>().isLocked));
			Assert.Equal(0, PlayerPrefs.GetInt("TUTORIAL_PLAYER"));
			Assert.Equal(4, game.Repeat().Count);
			Assert.Equal(1, PlayerPrefs.GetInt("TUTORIAL_PLAYER"));
			// After finishing the tutorial and pressing Next, level 2 is open on the map and its
			// marker's scale differs from 1.
			game.Run("wait 7", "click EndScreen/Next", "wait 0.6");
			Assert.True(Game.Get<Button>("Level2/Ship").interactable);
			Assert.NotEqual(1f, GameObject.Find("Map/Level2").transform.localScale.x);
		}
	}

	[Fact]
	public void RepeatingEveryStageCompletesTheLevelAndSavesItsStars()
	{
		using (Game game = new Game())
		{
			// Starting from 1 saved star and 5 in total, a 3-star finish must give 7. That is 5 −
			// 1 + 3, so the total gains only the improvement.
			PlayerPrefs.SetInt("2_STARS", 1);
			PlayerPrefs.SetInt("TOTAL_STARS", 5);
			game.Level(2);
			for (int stage = 0; stage < 3; stage++)
			{
				List<string> heard = game.Repeat();
				// Level 2 plays 3, 3 and then 4 sounds. No alien may sound three times in a row.
				Assert.Equal(stage < 2 ? 3 : 4, heard.Count);
				for (int i = 2; i < heard.Count; i++)
					Assert.False(heard[i] == heard[i - 1] && heard[i] == heard[i - 2]);
			}
			game.Run("wait 7");
			Assert.True(Shown("Canvas/EndScreen"));
			Assert.True(Game.Get<Image>("EndScreen/Star3").enabled);
			Assert.Equal(3, PlayerPrefs.GetInt("2_STARS"));
			Assert.Equal(7, PlayerPrefs.GetInt("TOTAL_STARS"));
			// Finishing moves both the unlock and the current level on to level 3.
			Assert.Equal(3, PlayerPrefs.GetInt("MAX_LEVEL"));
			Assert.Equal(3, PlayerPrefs.GetInt("CURRENT_LEVEL"));
		}
	}

	[Theory]
	[InlineData(20, false, 2)]
	[InlineData(47, false, 1)]
	[InlineData(0, true, 2)]
	public void SlowerStagesAndAMissScoreFewerStars(int secondsPerStage, bool missFirstStage, int stars)
	{
		using (Game game = new Game())
		{
			game.Level(2);
			for (int stage = 0; stage < 3; stage++)
			{
				game.WaitForTurn();
				game.Run("wait " + secondsPerStage);
				List<string> heard = game.Heard();
				if (missFirstStage && stage == 0)
				{
					// The wrong tap is followed by WaitForTurn so that the sequence can replay
					// before the right taps are sent.
					game.Tap(OtherAlien(heard[0]));
					game.WaitForTurn();
				}
				game.Tap(heard.ToArray());
			}
			game.Run("wait 7");
			Assert.Equal(stars, PlayerPrefs.GetInt("2_STARS"));
			Assert.Equal(stars, PlayerPrefs.GetInt("TOTAL_STARS"));
			Assert.Equal(stars == 2, Game.Get<Image>("EndScreen/Star2").enabled);
			Assert.False(Game.Get<Image>("EndScreen/Star3").enabled);
		}
	}

	[Fact]
	public void WrongTapsCostLivesAndAllowOneRetry()
	{
		using (Game game = new Game())
		{
			LevelManager level = game.Level(2);
			game.WaitForTurn();
			List<string> heard = game.Heard();
			game.Tap(OtherAlien(heard[0]));
			game.WaitForTurn();
			// On level 2 one wrong tap must leave exactly one life and play the fail sound. The
			// correct taps that follow still count as the first of three stages.
			Assert.Single(level.lifeList);
			Assert.Contains("[sound] Audio/Fail: Fail", game.Output);
			game.Tap(heard.ToArray());
			Assert.Equal("1/3", Game.Get<Text>("Canvas/Progress").text);

			// Each attempt misses twice, which brings up the fail screen within a second. Retry is
			// expected to work only once: after the second retry click the fail screen is still
			// up.
			for (int attempt = 0; attempt < 2; attempt++)
			{
				game.WaitForTurn();
				heard = game.Heard();
				game.Tap(OtherAlien(heard[0]));
				game.WaitForTurn();
				game.Tap(OtherAlien(heard[0]));
				game.Run("wait 1");
				Assert.True(Shown("Canvas/FailScreen"));
				Assert.Equal(attempt == 0, Game.Get<Button>("FailScreen/Retry").interactable);
				game.Run("click FailScreen/Retry");
			}
			Assert.True(Shown("Canvas/FailScreen"));
		}
	}

	[Fact]
	public void PauseHoldsTheClockAndTheAliens()
	{
		using (Game game = new Game())
		{
			game.Level(2);
			game.WaitForTurn();
			List<string> heard = game.Heard();
			// The clock text is read after 1.5 seconds of play. It must stay frozen through 3
			// paused seconds, and a tap while paused must print no CORRECT.
			game.Run("wait 1.5", "click Canvas/Pause");
			Assert.True(Shown("Canvas/PauseScreen"));
			string clock = Game.Get<Text>("Canvas/Clock").text;
			game.Run("wait 3");
			game.Tap(heard[0]);
			Assert.Equal(clock, Game.Get<Text>("Canvas/Clock").text);
			Assert.DoesNotContain("CORRECT", game.Output);
			game.Run("click PauseScreen/Resume", "wait 1.5");
			Assert.False(Shown("Canvas/PauseScreen"));
			Assert.NotEqual(clock, Game.Get<Text>("Canvas/Clock").text);
			// After resuming, the same sequence taps must still complete the stage.
			game.Tap(heard.ToArray());
			Assert.Contains("WELL DONE", game.Output);
		}
	}

	[Fact]
	public void HelpReplaysTheSequenceAndIdlingLightsOneHint()
	{
		using (Game game = new Game())
		{
			game.Level(2);
			game.WaitForTurn();
			List<string> heard = game.Heard();
			// An empty Tap only moves the mark, so later Heard calls see just what is printed from
			// here on.
			game.Tap();
			game.Run("wait 4.2");
			// After 4.2 idle seconds the first alien glows and the Help button's scale is
			// changing. Tapping that alien clears both, and a second idle spell lights no further
			// hint.
			Assert.True(Game.Get<Image>(heard[0] + "/Glow").enabled);
			Assert.NotEqual(1f, GameObject.Find("Canvas/Help").transform.localScale.x);
			game.Tap(heard[0]);
			Assert.False(Game.Get<Image>(heard[0] + "/Glow").enabled);
			Assert.Equal(1f, GameObject.Find("Canvas/Help").transform.localScale.x);
			game.Run("wait 4.2");
			Assert.False(Game.Get<Image>(heard[1] + "/Glow").enabled);

			// Help hides its button while the sequence replays. The replay must light the third
			// alien's glow on some frame and print the same sequence again.
			game.Run("click Canvas/Help");
			Assert.False(Shown("Canvas/Help"));
			Assert.True(game.WaitForTurn(() => Game.Get<Image>(heard[2] + "/Glow").enabled));
			Assert.Equal(heard, game.Heard());
			// A counter starting at 8 blocks Help; after 8.1 seconds the counter is gone and the
			// button works again.
			Assert.Equal("8", Game.Get<Text>("Help/Counter").text);
			Assert.False(Game.Get<Button>("Canvas/Help").interactable);
			game.Run("wait 8.1");
			Assert.False(Shown("Help/Counter"));
			Assert.True(Game.Get<Button>("Canvas/Help").interactable);
		}
	}

	[Fact]
	public void AWeaponStageShowsItsEffectOnlyWhileTheSequencePlays()
	{
		using (Game game = new Game())
		{
			game.Level(9);
			// Stage one is repeated plainly. For stages two and three the Remover image must
			// appear on some frame of playback and be off again once input opens.
			game.Repeat();
			bool shown = false;
			for (int stage = 1; stage < 3; stage++)
			{
				shown |= game.WaitForTurn(() => Game.Get<Image>("Aliens3/Holder1/Slot/Alien/Remover").enabled);
				Assert.False(Game.Get<Image>("Aliens3/Holder1/Slot/Alien/Remover").enabled);
				game.Tap(game.Heard().ToArray());
			}
			Assert.True(shown);
			Assert.Contains("[anim] Canvas/WeaponIntro/Intro1: Intro1", game.Output);
		}
	}

	[Fact]
	public void ASoundVariationLevelChangesEveryVoiceAndHypnotisesTheAliens()
	{
		using (Game game = new Game())
		{
			game.Level(14);
			game.WaitForTurn();
			// Passing true makes Heard return clip names, all of which must end in V1. All four
			// aliens must show their active Hypno child.
			Assert.All(game.Heard(true), clip => Assert.EndsWith("V1", clip));
			Assert.Equal(4, GameObject.Find("Canvas/Aliens4").GetComponentsInChildren<AlienController>().Count(a => a.transform.FindChild("Hypno").gameObject.activeSelf));
		}
	}

	[Fact]
	public void AMidBossLevelShufflesTheAliensAfterEachPlayback()
	{
		using (Game game = new Game())
		{
			game.Level(10);
			float[] before = new float[3];
			for (int i = 0; i < 3; i++)
				before[i] = GameObject.Find("Aliens3/Holder" + (i + 1)).transform.position.x;
			game.WaitForTurn();
			float[] after = new float[3];
			for (int i = 0; i < 3; i++)
				after[i] = GameObject.Find("Aliens3/Holder" + (i + 1)).transform.position.x;
			// After playback the three holders' x positions must differ from before but form the
			// same set, so the aliens trade places.
			Assert.NotEqual(before, after);
			Assert.Equal(before.OrderBy(x => x), after.OrderBy(x => x));
		}
	}

	[Fact]
	public void GrowingLevelsAddOneSoundAndLivesFollowTheSoundCount()
	{
		using (Game game = new Game())
		{
			LevelManager level = game.Level(3);
			// Level 3 must leave two lives after its first stage. The second stage repeats the
			// first three sounds and adds one.
			List<string> first = game.Repeat();
			Assert.Equal(2, level.lifeList.Count);
			game.WaitForTurn();
			List<string> second = game.Heard();
			Assert.Equal(first, second.Take(3));
			Assert.Equal(4, second.Count);

			// A second level can be started in the same Game, since Level rewrites the prefs and
			// reloads the scene. Level 41 must play 7 sounds with 3 lives.
			level = game.Level(41);
			game.WaitForTurn();
			Assert.Equal(7, game.Heard().Count);
			Assert.Equal(3, level.lifeList.Count);
		}
	}

	[Fact]
	public void CellsShowTheirStarsAndLoadTheirScenes()
	{
		using (Game game = new Game())
		{
			PlayerPrefs.SetInt("Cell2_STARS", 2);
			game.Load("CellSelect", "PT");
			// Two saved stars for Cell2 make Star2 white and leave Star3 another colour.
			Assert.Equal(Color.white, Game.Get<Image>("Cell2/Stars/Star2").color);
			Assert.NotEqual(Color.white, Game.Get<Image>("Cell2/Stars/Star3").color);
			Assert.Equal("Escolhe uma célula", Game.Get<Text>("Canvas/BottomText").text);
			game.Run("click Canvas/Cell3", "wait 0.6");
			Assert.EndsWith("[scene] Cell3\n", game.Output);
			game.Run("load CellSelect", "wait 0.6", "click Canvas/Back", "wait 0.6");
			// Going back must play the button sound immediately before the map scene loads.
			Assert.EndsWith("[sound] Audio/ButtonPressed: ButtonPressed\n[scene] MainMenu\n", game.Output);
		}
	}

	[Fact]
	public void ClockCountsMinutesAndSeconds()
	{
		using (Game game = new Game())
		{
			PlayerPrefs.SetInt("CURRENT_LEVEL", 2);
			game.Load("Gameplay Test");
			TimeController clock = Game.Get<TimeController>("Canvas/Clock");
			// Load does not press Play, so the clock is started directly. 124.5 waited seconds
			// must read 02:05 (2 minutes 5 seconds) and report 125.
			clock.StartClock();
			game.Run("wait 124.5");
			Assert.Equal("02:05", clock.clockText.text);
			Assert.Equal(125, clock.GetTime());
			// Toggling stops the clock, so 2 more seconds leave the text unchanged. Resetting
			// shows zero at once.
			clock.ToggleClock();
			game.Run("wait 2");
			Assert.Equal("02:05", clock.clockText.text);
			clock.ResetClock();
			Assert.Equal("00:00", clock.clockText.text);
		}
	}

	[Fact]
	public void PCompletesALevelEscapeQuitsItAndReloadsTheMap()
	{
		using (Game game = new Game())
		{
			game.Level(2);
			// The P key must finish the level with full stars and move the current level on to 3.
			game.Run("key P", "wait 7");
			Assert.True(Shown("Canvas/EndScreen"));
			Assert.Equal(3, PlayerPrefs.GetInt("2_STARS"));
			Assert.Equal(3, PlayerPrefs.GetInt("TOTAL_STARS"));
			Assert.Equal(3, PlayerPrefs.GetInt("CURRENT_LEVEL"));
			game.Run("key Escape");
			Assert.EndsWith("[quit]\n", game.Output);

			game.Load("MainMenu");
			game.Run("wait 1");
			// Split yields one more part than the number of matches, so comparing part counts
			// before and after Escape checks that exactly one more map load was printed.
			int loads = game.Output.Split("[scene] MainMenu").Length;
			game.Run("key Escape", "wait 1.1");
			Assert.Equal(loads + 1, game.Output.Split("[scene] MainMenu").Length);
		}
	}

	[Fact]
	public void LegacyAnimationUIStaysOnlyOverAnAnimatedGraphic()
	{
		using (Game game = new Game())
		{
			PlayerPrefs.SetInt("CURRENT_LEVEL", 2);
			game.Load("Gameplay Test");
			// The scene's own Legacy component must stay enabled and print no warning.
			Assert.True(Game.Get<LegacyAnimationUI>("Canvas/Legacy").enabled);
			Assert.DoesNotContain("LegacyAnimationUI couldn't", game.Output);
			GameObject bare = new GameObject("Bare");
			LegacyAnimationUI legacy = bare.AddComponent<LegacyAnimationUI>();
			// In this stub, SetActive(true) is what runs the engine's Awake pass on a new object.
			// The bare object must then disable the component and print the warning.
			bare.SetActive(true);
			Assert.False(legacy.enabled);
			Assert.EndsWith("LegacyAnimationUI couldn't find any Legacy Animated UI components in hierarchy object\n", game.Output);
		}
	}

	[Fact]
	public void GlassShowsTheTouchIconOnlyInsideItsArea()
	{
		using (Game game = new Game())
		{
			PlayerPrefs.SetInt("CURRENT_LEVEL", 2);
			game.Load("Gameplay Test");
			Image glass = Game.Get<Image>("Canvas/Glass");
			// The glass is moved to 500,300 and sized 200 by 100. A tap at 500,270 must place the
			// touch icon exactly there, and the icon must be gone 0.3 seconds later.
			glass.transform.position = new Vector3(500f, 300f, 0f);
			glass.rectTransform.sizeDelta = new Vector2(200f, 100f);
			game.Run("tap 500 270");
			Assert.Equal(new Vector3(500f, 270f, 0f), GameObject.Find("Canvas/GlassTouch").transform.position);
			game.Run("wait 0.3");
			Assert.False(Shown("Canvas/GlassTouch"));
			// Each of these taps must leave the icon hidden.
			foreach (string tap in new string[] { "tap 500 260", "tap 500 351", "tap 425 300", "tap 601 300" })
			{
				game.Run(tap);
				Assert.False(Shown("Canvas/GlassTouch"));
			}
		}
	}

	[Fact]
	public void SmallScreenPartsAnimateInTurn()
	{
		using (Game game = new Game())
		{
			PlayerPrefs.SetInt("TUTORIAL_PLAYER", 1);
			game.Load("MainMenu");
			// Two clicks must play Pong and then Ping.
			game.Run("click Canvas/Zuper", "click Canvas/Zuper");
			Assert.Contains("[anim] Canvas/Zuper: Pong\n[anim] Canvas/Zuper: Ping\n", game.Output);
			List<int> tips = new List<int>();
			// 900 samples, 0.02 seconds apart, cover 18 seconds. Single fails unless exactly one
			// of Tip0 to Tip3 is shown at each sample, and only changes are recorded, so the
			// expected order is tips 1, 2, 3, then 1 again.
			for (int frame = 0; frame < 900; frame++)
			{
				game.Run("wait 0.02");
				int tip = Enumerable.Range(0, 4).Single(i => Shown("Tips/Tip" + i));
				if (tips.Count == 0 || tips[tips.Count - 1] != tip)
					tips.Add(tip);
			}
			Assert.Equal(new int[] { 1, 2, 3, 1 }, tips);

			game.Run("load Gameplay Test");
			Image eyes = GameObject.Find("Canvas/Aliens2").GetComponentsInChildren<IngameEyesController>()[0].GetComponent<Image>();
			int closed = 0;
			// 520 samples, 0.02 seconds apart, cover 10.4 seconds. The eyes image must be enabled
			// on between 5 and 25 of them.
			for (int frame = 0; frame < 520; frame++)
			{
				game.Run("wait 0.02");
				closed += eyes.enabled ? 1 : 0;
			}
			Assert.InRange(closed, 5, 25);

			game.Run("load SpeakTest", "click Holder/Alien");
			// One click must print the speak animations on the alien and its mouth, then the
			// sound, then the pressed and normal states. Each click on Player plays the next of
			// three sounds.
			Assert.Contains("[anim] Holder/Alien: SpeakBlue\n[anim] Holder/Alien/Mouth: SpeakBlue\n[sound] Holder/Alien: Blue\n[anim] Holder: Pressed\n[anim] Holder: Normal\n", game.Output);
			game.Run("click Player", "click Player", "click Player");
			Assert.Contains("[sound] Player: Sound1\n[sound] Player: Sound2\n[sound] Player: Sound3\n", game.Output);
		}
	}

	[Fact]
	public void TinyXmlReaderSkipsAttributesAndStopsAtTheClosingTag()
	{
		// Read with no name takes the next tag anywhere. Read("Level") walks inside Level: it
		// skips the id attribute, trims " 7 " to "7", returns the closing Name tag with
		// isOpeningTag false, then returns false at </Level>. After that a plain Read reaches
		// Next.
		TinyXmlReader reader = new TinyXmlReader("<Level id='1'> <Name> 7 </Name></Level><Next>x</Next>");
		Assert.True(reader.Read());
		Assert.Equal("Level", reader.tagName);
		Assert.True(reader.Read("Level"));
		Assert.Equal("Name", reader.tagName);
		Assert.Equal("7", reader.content);
		Assert.True(reader.Read("Level"));
		Assert.False(reader.isOpeningTag);
		Assert.False(reader.Read("Level"));
		Assert.True(reader.Read());
		Assert.Equal("Next", reader.tagName);
	}
}
