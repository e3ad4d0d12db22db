/*
 * Holds inspector-assigned UI references for a character panel: labels for hit points and card
 * counts, an animated widget, a widget and a background sprite.
 */
using UnityEngine;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.View
{
	public class UICharacterPanelHUD : MonoBehaviour
	{
		//UI references
		public UILabel hpLabel;
		public UILabel cardsInPlayLabel;
		public UILabel cardsInHandLabel;
		public UIAnimatedWidget animatedWidget;
		public UIWidget widget;
		public UISprite BackgroundSprite;
	}
}
