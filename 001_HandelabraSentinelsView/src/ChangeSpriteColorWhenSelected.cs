/*
 * Colors the first child UISprite with selectedColor while this object holds keyboard focus and
 * with normalColor otherwise. It acts only when a KeyboardController is assigned and enabled.
 */
using UnityEngine;

namespace Handelabra.Sentinels.View
{
	public class ChangeSpriteColorWhenSelected : MonoBehaviour 
	{
		public Color normalColor = new Color(0,0,0);
		public Color selectedColor = new Color(1,0.5f,0f);

        public KeyboardController KeyboardController;

		private UISprite _sprite;
		private bool _selected;

		/// <summary>
		/// Polls every frame so that a highlight left on is cleared once focus has moved to another
		/// object.
		/// </summary>
		void Update()
		{
			if (_selected)
			{
				// We can lose the OnSelect call if the button becomes disabled
				if (KeyboardController != null && KeyboardController.enabled
					&& KeyboardController.GameObjectWithKeyboardFocus != gameObject)
				{
					Deselect();
				}
			}
		}

		void OnSelect (bool selected)
		{
			if (KeyboardController != null && KeyboardController.enabled)
			{
				if (selected)
				{
					Select();
				}
				else
				{
					// A deselect event is ignored while this object still holds keyboard focus, so
					// the highlight stays on.
					if (KeyboardController != null
					    && KeyboardController.GameObjectWithKeyboardFocus != gameObject)
					{
						Deselect();
					}
				}
			}
		}
		
		void Select()
		{
			// The sprite is looked up on first use and then cached.
			if(_sprite == null)
			{
				_sprite = GetComponentInChildren<UISprite>();
			}
			
			_sprite.color = this.selectedColor;
			
			_selected = true;
		}
		
		void Deselect()
		{
			if(_sprite == null)
			{
				_sprite = GetComponentInChildren<UISprite>();
			}
			
			_sprite.color = this.normalColor;
			
			_selected = false;
		}
	}
}
