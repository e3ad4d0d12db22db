/*
 * Displays the cards of a game location in a scrollable, faded-in window. The window opens through
 * ShowCardsForLocation and closes through its button or the back button. Disabling it destroys the
 * window's object.
 */
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
	public class UIShowCardsWindow : MonoBehaviour
	{
		public UIScrollView scrollView;

		public UICardLocation cardLocation;

		public UIButton button;

		public UIFadePanel fadePanel;

		public UILabel windowTitle;

		public GameObject HiddenPresentsObject;

		private void Start()
		{
			EventDelegate.Add(button.onClick, Close);
		}

		private void OnEnable()
		{
			MenuController.RegisterForBackButton(this);
		}

		/// <summary>
		/// Destroying the object on disable makes each window single use. Showing a location again
		/// needs a new instance.
		/// </summary>
		private void OnDisable()
		{
			MenuController.UnregisterForBackButton(this);
			Object.Destroy(base.gameObject);
		}

		private void Update()
		{
			if (MenuController.ShouldGoBack(this))
			{
				Close();
			}
		}

		public void ShowCardsForLocation(Location cardLocation, int depthBase)
		{
			// The scroll view's panel sits one depth above the window so the cards draw over the
			// window frame.
			GetComponent<UIPanel>().depth = depthBase;
			scrollView.GetComponent<UIPanel>().depth = depthBase + 1;
			Analytics.LogShowCardsWindow(cardLocation);
			MultiplayerManager.ClearAfk();
			fadePanel.StartFadeIn();
			// Duplicate copies are combined only when the location is a deck.
			this.cardLocation.CombineMultipleCopies = cardLocation.IsDeck;
			IEnumerable<Card> cardsToAdd = null;
			bool? assumeFaceUp = null;
			// This applies only to a hero deck while face-down non-character cards sit in its
			// owner's play area, and only when a "Guise" turn taker using the
			// "SantaGuiseCharacter" promo exists. Those face-down cards are then added to the
			// listing as not face up, the hidden-presents object is shown, and sorting by
			// identifier is forced.
			if (cardLocation.IsDeck && cardLocation.IsHero && cardLocation.OwnerTurnTaker.PlayArea.Cards.Any((Card c) => c.IsFaceDownNonCharacter))
			{
				TurnTaker turnTaker = cardLocation.Game.FindTurnTaker("Guise");
				if (turnTaker != null && turnTaker.CharacterCard.Definition.PromoIdentifier == "SantaGuiseCharacter")
				{
					cardsToAdd = cardLocation.OwnerTurnTaker.PlayArea.Cards.Where((Card c) => c.IsFaceDownNonCharacter);
					assumeFaceUp = false;
				}
			}
			HiddenPresentsObject.gameObject.SetActive(cardsToAdd != null);
			this.cardLocation.table.ForceSortByIdentifier = cardsToAdd != null;
			this.cardLocation.AddCardsFromLocation(cardLocation, false, true, cardsToAdd, assumeFaceUp);
			if (windowTitle != null)
			{
				string text = cardLocation.GetFriendlyName();
				// The suffixes explain ordering in the window. Trash, and cards under
				// "ResurrectionRitual", list the top card on the left; character cards are not
				// shown in actual order.
				if (cardLocation.Name == LocationName.Trash)
				{
					text += " (top card on the left)";
				}
				else if (cardLocation.Name == LocationName.UnderCard)
				{
					text = "cards " + text;
					if (cardLocation.IsUnderCard && cardLocation.OwnerCard.Identifier == "ResurrectionRitual")
					{
						text += " (top card on the left)";
					}
				}
				else if (cardLocation.Name == LocationName.CharacterCards)
				{
					text += " (not actual order)";
				}
				windowTitle.text = text;
			}
		}

		public void Close()
		{
			HiddenPresentsObject.SetActive(false);
			cardLocation.StopAllCoroutines();
			// In tutorial mode, the HideTrash tutorial event fires for the trash owner when the
			// first listed card is in a trash.
			if (UIGameView.Instance.IsTutorialMode && cardLocation.GetOrderedCardViews().FirstOrDefault() != null && cardLocation.GetOrderedCardViews().FirstOrDefault().Card.Location.Name == LocationName.Trash)
			{
				StartCoroutine(UIGameView.Instance.HandleTutorialSpecialActionEvent(TutorialSpecialAction.HideTrash, cardLocation.GetOrderedCardViews().FirstOrDefault().Card.Location.OwnerTurnTaker.Identifier));
			}
			fadePanel.StartFadeOut();
			cardLocation.RemoveAllCardViews();
		}
	}
}
