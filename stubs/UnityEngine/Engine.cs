// Stand-in for the engine: the frame loop, coroutines, scenes, time and input that the host drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine
{
	public static class Engine
	{
		public const float frameTime = 0.02f;
		public static Action<string> sceneBuilder;
		public static bool quit;
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<GameObject> toDestroy = new List<GameObject>();
		internal static List<Coroutine> routines = new List<Coroutine>();
		internal static string pendingLevel;
		internal static AsyncOperation pendingOperation;
		static GameObject clicked;
		static int frameCount;

		public static void Reset()
		{
			objects.Clear();
			toDestroy.Clear();
			routines.Clear();
			pendingLevel = null;
			frameCount = 0;
			Time.time = 0f;
			quit = false;
		}

		public static IEnumerable<GameObject> Roots()
		{
			return objects.FindAll(go => go.transform.parent == null);
		}

		public static string PathOf(GameObject go)
		{
			Transform parent = go.transform.parent;
			return parent == null ? go.name : PathOf(parent.gameObject) + "/" + go.name;
		}

		public static void Run(float seconds)
		{
			for (int i = (int)Math.Round(seconds / frameTime); i > 0 && !quit; i--)
				Frame();
		}

		// A click presses the mouse on the object, then invokes its button or its behaviours' OnMouseDown and OnMouseUp.
		public static void Click(GameObject target)
		{
			clicked = target;
			Tap(target.transform.position.x, target.transform.position.y);
		}

		public static void Tap(float x, float y)
		{
			Input.mousePosition = new Vector3(x, y, 0f);
			Input.mouseDown = true;
			Frame();
		}

		public static void Key(KeyCode key)
		{
			Input.key = key;
			Frame();
		}

		public static void Frame()
		{
			frameCount++;
			Time.time = frameCount * frameTime;
			if (clicked != null)
			{
				Button button = clicked.GetComponent<Button>();
				if (button != null && button.interactable)
				{
					try
					{
						button.onClick.Invoke();
					}
					catch (Exception e)
					{
						Error(e);
					}
				}
				else
				{
					foreach (MonoBehaviour behaviour in clicked.GetComponents<MonoBehaviour>())
						Call(behaviour, "OnMouseDown");
					foreach (MonoBehaviour behaviour in clicked.GetComponents<MonoBehaviour>())
						Call(behaviour, "OnMouseUp");
				}
				clicked = null;
			}
			foreach (MonoBehaviour behaviour in Running())
			{
				if (!behaviour.started)
				{
					behaviour.started = true;
					Call(behaviour, "Start");
				}
				Call(behaviour, "Update");
			}
			foreach (Coroutine coroutine in routines.ToArray())
			{
				if (!coroutine.done && !coroutine.owner.gameObject.destroyed && coroutine.Ready())
					coroutine.Step();
			}
			routines.RemoveAll(c => c.done || c.owner.gameObject.destroyed);
			foreach (MonoBehaviour behaviour in Running())
				Call(behaviour, "LateUpdate");
			Input.mouseDown = false;
			Input.key = null;
			foreach (GameObject go in toDestroy.ToArray())
				DestroyNow(go);
			toDestroy.Clear();
			if (pendingLevel != null)
				LoadLevel();
		}

		static List<MonoBehaviour> Running()
		{
			List<MonoBehaviour> running = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray())
			{
				if (!go.activeInHierarchy)
					continue;
				foreach (MonoBehaviour behaviour in go.GetComponents<MonoBehaviour>())
				{
					if (behaviour.enabled && behaviour.awoken)
						running.Add(behaviour);
				}
			}
			return running;
		}

		static void LoadLevel()
		{
			string level = pendingLevel;
			pendingLevel = null;
			foreach (GameObject go in Roots())
			{
				if (!go.kept)
					DestroyNow(go);
			}
			Application.loadedLevelName = level;
			Console.WriteLine("[scene] " + level);
			try
			{
				sceneBuilder(level);
			}
			catch (Exception e)
			{
				Error(e);
			}
			foreach (GameObject go in Roots())
				Awake(go);
			if (pendingOperation != null)
				pendingOperation.isDone = true;
			pendingOperation = null;
		}

		static void DestroyNow(GameObject go)
		{
			go.transform.SetParent(null, false);
			foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
			{
				t.gameObject.destroyed = true;
				objects.Remove(t.gameObject);
			}
		}

		// Awake once per script on the active objects of a tree, as after a load or Instantiate.
		internal static void Awake(GameObject root)
		{
			foreach (MonoBehaviour behaviour in root.GetComponentsInChildren<MonoBehaviour>())
			{
				if (!behaviour.awoken)
				{
					behaviour.awoken = true;
					Call(behaviour, "Awake");
				}
			}
		}

		static void Call(MonoBehaviour behaviour, string method)
		{
			MethodInfo info = behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (info == null)
				return;
			try
			{
				IEnumerator routine = info.Invoke(behaviour, null) as IEnumerator;
				if (routine != null)
					behaviour.StartCoroutine(routine);
			}
			catch (TargetInvocationException e)
			{
				Error(e.InnerException);
			}
		}

		internal static void Error(Exception e)
		{
			Console.WriteLine("[error] " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}
	}

	public class YieldInstruction
	{
	}

	public class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone;
	}

	// yield null or 0 waits a frame, WaitForSeconds game time, a Coroutine its end, an AsyncOperation its load.
	public class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		object wait;
		float resumeAt;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
		}

		internal void Step()
		{
			try
			{
				done = !routine.MoveNext();
			}
			catch (Exception e)
			{
				done = true;
				Engine.Error(e);
			}
			if (done)
				return;
			wait = routine.Current;
			if (wait is WaitForSeconds)
				resumeAt = Time.time + ((WaitForSeconds)wait).seconds;
		}

		internal bool Ready()
		{
			if (wait is WaitForSeconds)
				return Time.time >= resumeAt;
			if (wait is Coroutine)
				return ((Coroutine)wait).done;
			if (wait is AsyncOperation)
				return ((AsyncOperation)wait).isDone;
			return true;
		}
	}

	public static class Application
	{
		public static string loadedLevelName { get; internal set; }

		public static void LoadLevel(string name)
		{
			Engine.pendingLevel = name;
		}

		public static AsyncOperation LoadLevelAsync(string name)
		{
			Engine.pendingLevel = name;
			Engine.pendingOperation = new AsyncOperation();
			return Engine.pendingOperation;
		}

		public static void Quit()
		{
			Console.WriteLine("[quit]");
			Engine.quit = true;
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }

		/// <summary>
		/// Always 0.02, unlike Unity, where each frame's real time is used. Every fade and timer
		/// therefore takes a fixed number of frames.
		/// </summary>
		public static float deltaTime { get { return Engine.frameTime; } }
	}

	public enum KeyCode
	{
		Escape = 27,
		P = 112
	}

	public static class Input
	{
		public static Vector3 mousePosition { get; internal set; }
		internal static bool mouseDown;
		internal static KeyCode? key;

		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && mouseDown;
		}

		public static bool GetKeyDown(KeyCode code)
		{
			return key == code;
		}

		/// <summary>
		/// True only on the frame of a "key" command, unlike Unity, where GetKey stays true while
		/// the key is held.
		/// </summary>
		public static bool GetKey(KeyCode code)
		{
			return key == code;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1920x1080, unlike Unity, where these follow the window.
		/// </summary>
		public const int width = 1920, height = 1080;
	}
}
