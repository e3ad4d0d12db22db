/*
 * Opens a full-size card panel when its card is clicked: a double click for the left mouse button
 * or touch, a single click for the right mouse button. After a double click, the flag set in
 * OnDoubleClick makes LateUpdate stop any "SingleClick" coroutine on this object's components that
 * define OnClick. This keeps a pending single-click action from firing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
	public class UIShowFullCard : MonoBehaviour
	{
		public UICardView cardView;

		public IEnumerable<UICardView> ContextCardViews;

		public bool ShowBackSide;

		public bool ShowComplexityDifficulty;

		public bool ShowVariantCards;

		public bool ShowSpecialStrings;

		public GameObject FullCardPanelPrefab;

		public GameObject FullCardPanelPortraitPrefab;

		private float? _lastClickTime;

		private bool _shouldCancelSingleClick;

		/// <summary>
		/// Only components with an OnClick method are asked to stop the coroutine, which is stopped
		/// by name.
		/// </summary>
		private void CancelSingleClick()
		{
			MonoBehaviour[] components = GetComponents<MonoBehaviour>();
			foreach (MonoBehaviour monoBehaviour in components)
			{
				if (monoBehaviour.GetType().GetMethod("OnClick") != null)
				{
					monoBehaviour.StopCoroutine("SingleClick");
				}
			}
			_shouldCancelSingleClick = false;
		}

		private void OnDoubleClick()
		{
			// In NGUI, touch id -1 is the left mouse button. A touch-scheme double tap also
			// qualifies.
			if (base.enabled && (UICamera.currentTouchID == -1 || UICamera.currentScheme == UICamera.ControlScheme.Touch))
			{
				_shouldCancelSingleClick = true;
				ShowFullCard();
			}
		}

		private void OnClick()
		{
			// NGUI touch id -2 is the right mouse button, which opens the card on a single click.
			if (base.enabled && UICamera.currentTouchID == -2)
			{
				ShowFullCard();
			}
		}

		private void LateUpdate()
		{
			if (_shouldCancelSingleClick)
			{
				CancelSingleClick();
			}
		}

		public void ShowFullCard()
		{
			MultiplayerManager.ClearAfk();
			bool canShow = true;
			if (UIGameView.Instance != null)
			{
				// Without a game view, showing is always allowed. With one, it can refuse a card
				// identifier, which is logged as a tutorial restriction.
				canShow = UIGameView.Instance.CanShowFullCard(cardView.Card.Identifier);
			}
			if (canShow)
			{
				// The browsing context falls back first to the card's location's ordered views,
				// then to this card alone.
				IEnumerable<UICardView> context = ContextCardViews;
				if (context == null)
				{
					context = ((!(cardView.Location != null)) ? new UICardView[1] { cardView } : cardView.Location.GetOrderedCardViews());
				}
				Analytics.LogShowFullCard(cardView.Card);
				GameObject original = (GameConstants.IsPortrait ? FullCardPanelPortraitPrefab : FullCardPanelPrefab);
				// The panel is added under the UI root, using the portrait or landscape prefab to
				// match the current orientation.
				GameObject panelObject = NGUITools.AddChild(GetComponent<UIWidget>().root.gameObject, original);
				UIFullCardPanel fullCardPanel = panelObject.GetComponent<UIFullCardPanel>();
				fullCardPanel.ShowFullCard(cardView, context, ShowBackSide, ShowComplexityDifficulty, ShowVariantCards, ShowSpecialStrings);
			}
			else
			{
				Debug.Log("ShowFullCard not permitted by tutorial");
			}
		}
	}
}
