// Stand-in for the engine's UI: graphics, images, texts and buttons.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;

		public RectTransform rectTransform { get { return (RectTransform)transform; } }

		/// <summary>
		/// Empty here, while Unity marks the graphic's layout, vertices and material for rebuild.
		/// </summary>
		public void SetAllDirty() { }
		public void SetMaterialDirty() { }
		public void SetVerticesDirty() { }
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1f;
	}

	public class Text : Graphic
	{
		public string text = string.Empty;
	}

	public class Button : Behaviour
	{
		public bool interactable = true;
		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		public class ButtonClickedEvent
		{
			List<Action> listeners = new List<Action>();

			public void AddListener(Action call)
			{
				listeners.Add(call);
			}

			public void Invoke()
			{
				foreach (Action call in listeners.ToArray())
					call();
			}
		}
	}
}
