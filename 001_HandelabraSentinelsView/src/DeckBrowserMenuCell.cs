/*
 * Shows one deck as a colored menu row. On click it stores the deck identifier under
 * DeckBrowserIdentifierKey and pushes the DeckBrowserDetail view.
 */
using UnityEngine;
using System.Linq;

namespace Handelabra.Sentinels.View
{
    public class DeckBrowserMenuCell : MonoBehaviour
	{
		public UILabel Label;
		public UISprite BackgroundSprite;
		public UIButton Button;

		private void Start()
		{
			
		}

		private void Update()
		{
			
		}

		public void OnClick()
		{
			Debug.Log("Row clicked: " + name);
			Analytics.LogDeckBrowserMenuSelect(name);
			PlayerPrefsX.SetString(GameConstants.DeckBrowserIdentifierKey, name);
			MenuController.PushViewController("DeckBrowserDetail");
		}

		public void ConfigureWithDeckDefinition(Engine.Model.DeckDefinition definition)
		{
			name = definition.Identifier;
			Label.text = definition.Name;
			string backgroundColor = definition.BackgroundColor;
			// A non-empty color on the first character card overrides the deck's own color. If
			// both are null, the sprite and button colors stay unchanged.
			if(definition.CardDefinitions != null)
			{
				Engine.Model.CardDefinition hero = definition.CardDefinitions.FirstOrDefault(d => d.IsCharacter);
				if(hero != null && !string.IsNullOrEmpty(hero.BackgroundColor))
				{
					backgroundColor = hero.BackgroundColor;
				}
			}
			if(backgroundColor != null)
			{
				Color color = backgroundColor.HexToRGB();
				BackgroundSprite.color = color;
				Button.SetDynamicColors(color, 0.7f);
			}
		}
	}
}
