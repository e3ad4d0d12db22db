/*
 * Lets a button on a card view open the cards under that card, and forwards drag and drop events
 * to the card view so the button does not block them.
 */
using UnityEngine;

namespace Handelabra.Sentinels.View
{
	public class UIUnderCardsButton : MonoBehaviour
	{
		public UICardView cardView;

		private void Start()
		{
			// If no parent card view is found, an error is logged. The handlers below would then
			// fail on a null cardView.
			cardView = NGUITools.FindInParents<UICardView>(base.gameObject);
			if (cardView == null)
			{
				Debug.LogError("UICardView Component not found.", this);
			}
		}

		public void OnClick()
		{
			var underLocation = cardView.Card.UnderLocation;
			// The under-card location opens with depth base 60000, so its window layers above
			// ordinary panels.
			UIGameView.Instance.ShowCardsForLocation(underLocation, 60000);
		}

		public void OnDragOver(GameObject gameObject)
		{
			cardView.OnDragOver(gameObject);
		}

		public void OnDragOut(GameObject gameObject)
		{
			cardView.OnDragOut(gameObject);
		}

		public void OnDrop(GameObject gameObject)
		{
			cardView.OnDrop(gameObject);
		}
	}
}
