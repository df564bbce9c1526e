// Stand-in for the engine: resources, saved preferences, sound, animation and the log.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static Dictionary<string, Object> prefabs = new Dictionary<string, Object>();

		// The host registers a prefab under a path; it leaves the scene and is only copied from.
		public static void Register(string path, GameObject prefab)
		{
			prefabs[path] = prefab;
			foreach (Transform t in prefab.GetComponentsInChildren<Transform>(true))
				Engine.objects.Remove(t.gameObject);
		}

		/// <summary>
		/// Registered prefabs come first. Otherwise a PNG gives only a texture whose width and
		/// height are read from its header, with no pixels, and a .txt or .xml file gives a
		/// TextAsset.
		/// </summary>
		public static Object Load(string path)
		{
			Object prefab;
			if (prefabs.TryGetValue(path, out prefab))
				return prefab;
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			if (File.Exists(file + ".png"))
			{
				byte[] png = File.ReadAllBytes(file + ".png");
				return new Texture2D(BigEndian(png, 16), BigEndian(png, 20)) { name = Path.GetFileName(path) };
			}
			foreach (string extension in new string[] { ".txt", ".xml" })
			{
				if (File.Exists(file + extension))
					return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file + extension) };
			}
			return null;
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path) as T;
		}

		public static Object[] LoadAll(string path)
		{
			List<Object> found = new List<Object>();
			foreach (KeyValuePair<string, Object> pair in prefabs)
			{
				if (pair.Key.StartsWith(path + "/"))
					found.Add(pair.Value);
			}
			return found.ToArray();
		}

		static int BigEndian(byte[] bytes, int at)
		{
			return bytes[at] << 24 | bytes[at + 1] << 16 | bytes[at + 2] << 8 | bytes[at + 3];
		}
	}

	// Kept as key=value lines in a plain file in the working folder.
	public static class PlayerPrefs
	{
		/// <summary>
		/// Every SetInt and DeleteAll rewrites this file at once, unlike Unity, which keeps the
		/// values in memory until Save or quit.
		/// </summary>
		const string file = "PlayerPrefs.txt";
		static Dictionary<string, int> values;

		static Dictionary<string, int> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, int>();
					if (File.Exists(file))
					{
						foreach (string line in File.ReadAllLines(file))
							values[line.Split('=')[0]] = int.Parse(line.Split('=')[1]);
					}
				}
				return values;
			}
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			int value;
			return Values.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = value;
			Save();
		}

		public static void DeleteAll()
		{
			Values.Clear();
			Save();
		}

		static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, int> pair in values)
				lines.Add(pair.Key + "=" + pair.Value);
			File.WriteAllLines(file, lines);
		}
	}

	public class TextAsset : Object
	{
		public string text;
	}

	public class Texture2D : Object
	{
		public readonly int width, height;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class Sprite : Object
	{
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { name = texture.name };
		}
	}

	public class Material : Object
	{
		Dictionary<string, float> floats = new Dictionary<string, float>();

		public void SetFloat(string name, float value)
		{
			floats[name] = value;
		}
	}

	public class AudioClip : Object
	{
		public float length { get; private set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;

		/// <summary>
		/// Only prints the object's path and clip name; no sound is played.
		/// </summary>
		public void Play()
		{
			Console.WriteLine("[sound] " + Engine.PathOf(gameObject) + ": " + (clip == null ? "none" : clip.name));
		}
	}

	public class Animator : Behaviour
	{
		Dictionary<string, bool> bools = new Dictionary<string, bool>();

		public void SetTrigger(string name)
		{
			Console.WriteLine("[anim] " + Engine.PathOf(gameObject) + ": " + name);
		}

		public void SetBool(string name, bool value)
		{
			bools[name] = value;
		}
	}

	public class Animation : Behaviour
	{
		public bool isPlaying;
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void LogWarning(object message, Object context)
		{
			Console.WriteLine(message);
		}
	}
}
