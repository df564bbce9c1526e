using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the game through example/'s scenes as a new player and reads what it prints.
public class Game : IDisposable
{
	readonly TextWriter console = Console.Out;
	readonly StringWriter output = new StringWriter();
	int mark;

	public Game()
	{
		Console.SetOut(output);
		PlayerPrefs.DeleteAll();
		LevelDataManager.instance = null;
		LanguageController.instance = null;
		LanguageController.currentLanguage = null;
	}

	public string Output { get { return output.ToString(); } }

	public void Dispose()
	{
		Console.SetOut(console);
		Assert.DoesNotContain("[error]", Output);
	}

	public void Run(params string[] commands)
	{
		foreach (string command in commands)
			Program.Run(command);
	}

	public static T Get<T>(string path)
	{
		return GameObject.Find(path).GetComponent<T>();
	}

	// The splash with a language chosen and the level data loaded, then the scene.
	public void Load(string scene, string language = "EN")
	{
		Program.Start("_Main");
		Run("click " + language, "wait 7");
		if (scene != "_Main")
			Run("load " + scene, "wait 0.6");
	}

	// A level as a player past the tutorial, Play pressed.
	public LevelManager Level(int level)
	{
		PlayerPrefs.SetInt("TUTORIAL_PLAYER", 1);
		PlayerPrefs.SetInt("CURRENT_LEVEL", level);
		Load("Gameplay Test");
		mark = Output.Length;
		Run("click Canvas/Play");
		return Get<LevelManager>("Level");
	}

	// Runs frames until the player may tap, and one more; tells whether seen held on any of them.
	public bool WaitForTurn(Func<bool> seen = null)
	{
		bool held = false;
		for (int frames = 0; Get<LevelManager>("Level").LockInput && frames < 5000; frames++)
		{
			Engine.Frame();
			held |= seen != null && seen();
		}
		Engine.Frame();
		return held;
	}

	// The aliens heard since the last taps, with their clips.
	public List<string> Heard(bool clips = false)
	{
		List<string> heard = new List<string>();
		foreach (Match match in Regex.Matches(Output.Substring(mark), @"\[sound\] (\S+/Alien): (\S+)"))
			heard.Add(match.Groups[clips ? 2 : 1].Value);
		return heard;
	}

	public void Tap(params string[] paths)
	{
		foreach (string path in paths)
			Run("click " + path);
		mark = Output.Length;
	}

	public List<string> Repeat()
	{
		WaitForTurn();
		List<string> heard = Heard();
		Tap(heard.ToArray());
		return heard;
	}
}
