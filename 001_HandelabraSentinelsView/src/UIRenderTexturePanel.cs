/*
 * Draws a render texture on a UI texture, refitting it with AspectFill every frame, and toggles it
 * between a tinted disabled look and an active look.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
	public class UIRenderTexturePanel : MonoBehaviour
	{
		public UITexture texture;

		public TweenColor tweenColor;

		public RenderTexture AssociatedRenderTexture;

		public Camera AssociatedCamera;

		public List<RenderTexture> renderTextures = new List<RenderTexture>();

		private void Awake()
		{
		}

		private void Start()
		{
		}

		private void Update()
		{
			texture.AspectFill();
		}

		/// <summary>
		/// When enabled, the color tween plays in reverse; when disabled, it plays forward. Every
		/// other tweener runs only when the panel is both enabled and ephemeral. A non-ephemeral
		/// panel has its scale reset to one.
		/// </summary>
		public void SetRenderTextureEnabled(bool isEnabled, bool animated, bool ephemeral)
		{
			SetTint(isEnabled, animated);
			UITweener[] components = GetComponents<UITweener>();
			foreach (UITweener tweener in components)
			{
				if (tweener != tweenColor)
				{
					tweener.enabled = isEnabled && ephemeral;
				}
			}
			if (!ephemeral)
			{
				base.transform.localScale = Vector3.one;
			}
		}

		private void SetTint(bool isEnabled, bool animated)
		{
			if (isEnabled)
			{
				tweenColor.PlayReverse();
			}
			else
			{
				tweenColor.PlayForward();
			}
		}
	}
}
