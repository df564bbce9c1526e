/*
 * Forces UI Graphics under legacy Animation components to redraw while those animations play.
 * Awake pairs each Animation in the hierarchy, inactive ones included, with the Graphics beneath
 * it. If no pair exists, it logs a warning and disables the component. Update then marks each
 * paired Graphic fully dirty on every frame its Animation is playing.
 */
using UnityEngine;
using System.Collections.Generic;

public class LegacyAnimationUI : MonoBehaviour 
{
	public class AnimatedGraphic
	{
		public Animation animation;
		public UnityEngine.UI.Graphic[] graphics;

		public AnimatedGraphic(Animation animation, UnityEngine.UI.Graphic[] graphics)
		{
			this.animation = animation;
			this.graphics = graphics;
		}
	}

	List<AnimatedGraphic> m_AnimatedGraphics = new List<AnimatedGraphic>();

	void Awake()
	{
		Animation[] animations = GetComponentsInChildren<Animation>(true);

		foreach (Animation animation in animations)
		{
			UnityEngine.UI.Graphic[] graphics = animation.GetComponentsInChildren<UnityEngine.UI.Graphic>(true);

			// Animations with no Graphic below them are skipped.
			if (graphics.Length > 0)
			{
				m_AnimatedGraphics.Add(new AnimatedGraphic(animation, graphics));
			}
		}

		if (m_AnimatedGraphics.Count == 0)
		{
			Debug.LogWarning("LegacyAnimationUI couldn't find any Legacy Animated UI components in hierarchy object", gameObject);
			enabled = false;
			return;
		}
	}

	void Update()
	{
		foreach (AnimatedGraphic animatedGraphic in m_AnimatedGraphics)
		{
			if (animatedGraphic.animation.isPlaying)
			{
				foreach (UnityEngine.UI.Graphic graphic in animatedGraphic.graphics)
				{
					graphic.SetAllDirty();
					graphic.SetMaterialDirty();
					graphic.SetVerticesDirty();
				}
			}
		}
	}
}
