/*
 * Shows a popup with one hero's hand, play area, deck count and trash count, and steps between
 * heroes. ShowHeroDetailPopup stores the hero, loads its portrait, activates and fades in the
 * panel, clears old card views and sets the pile counts, hiding both piles for a flipped character
 * card. It then starts AddCards, which fills the hand, waits for the play area, and highlights any
 * pending decision's cards. The back button starts a single fade-out from Update. OnDisable
 * releases the portrait, clears cards and resets Hiding so the popup can be shown again.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Linq;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class UIHeroDetailPopup : MonoBehaviour
    {
        // Draws a card location for the player's hand. Attach a UISprite to the box collider to define the bounds
        public UICardLocation handLocation;

        // Draws a card location for the player's inplay area. Attach a UISprite to the box collider to define the bounds
        public UICardLocation inPlayLocation;

        // The overall container for the popup. Anchored to a box collider
        public UIFadePanel fadeWidget;

        // A gameobject that shows the trash pile
        public UIDiscardPile discardPile;

        // Texture for the hero's portrait
        public UITexture heroTexture;

        // The label for displaying action hints
        public UILabel actionHintLabel;

        // Filled in by UIGameView
        [System.NonSerialized]
        public HeroTurnTaker heroTurnTaker;

        // Set to true when the popup starts fading out so that it only begins once
        [System.NonSerialized]
        private bool Hiding;

        /// <summary>
        /// Decision whose card choices AddCards highlights once the cards are laid out; null means
        /// there is nothing to highlight.
        /// </summary>
        [System.NonSerialized]
        public UIDecisionPresentation PendingDecisionPresentation;

        public UIDeck deck;

        public delegate void PopupEvent(UIHeroDetailPopup popup);

        private void Update()
        {
            // ShouldGoBack is checked every frame; the Hiding flag keeps a repeated back request
            // from stopping coroutines and restarting the fade again.
            if (!Hiding && MenuController.ShouldGoBack(this))
            {
                Hiding = true;
                // Stops card-layout coroutines in both locations so they don't keep adding views
                // while the popup fades.
                this.handLocation.StopAllCoroutines();
                this.inPlayLocation.StopAllCoroutines();

                this.fadeWidget.StartFadeOut();
            }
        }

        public void Hide()
		{
			// Hiding goes through UIGameView instead of fading this popup directly.
			UIGameView.Instance.HideHeroDetailPopup();
		}

        public void RemoveAllCards()
        {
            // Scroll positions are reset both before and after the card views are removed.
            this.inPlayLocation.scrollView.ResetPosition();
            this.handLocation.scrollView.ResetPosition();

            // Destroy any of the child game objects
            this.handLocation.RemoveAllCardViews();
            this.inPlayLocation.RemoveAllCardViews();

            this.inPlayLocation.scrollView.ResetPosition();
            this.handLocation.scrollView.ResetPosition();
        }

        private void OnEnable()
        {
            MenuController.RegisterForBackButton(this);
        }

        private void OnDisable()
        {
            // Releases the portrait loaded in ShowHeroDetailPopup; it is loaded again on the next
            // show.
            MemoryHelper.UnloadTexture(heroTexture);

            RemoveAllCards();

            // Cleared so the back button can hide the popup again after it is next shown.
            Hiding = false;

            MenuController.UnregisterForBackButton(this);

            // Closes a power confirm dialog that was left open so it doesn't stay up after the
            // popup.
            if (UIGameView.Instance.powerConfirmDialog.gameObject.activeSelf)
                UIGameView.Instance.HidePowerConfirmDialog();
        }

        public void ShowHeroDetailPopup(HeroTurnTaker heroTurnTaker)
        {
            Analytics.LogShowHeroDetailPopup(heroTurnTaker);
            MultiplayerManager.ClearAfk();

            this.heroTurnTaker = heroTurnTaker;

            // Lets the deck view refer back to this popup.
            this.deck.popup = this;

            // The portrait is loaded only when both a hero and a target texture exist.
            if (heroTurnTaker != null && heroTexture != null)
            {
                ResourceHelper.LoadYesNoDialogTexture(heroTexture, heroTurnTaker.CharacterCard);
            }

            gameObject.SetActive(true);

            // Clears views from a previous hero, which matters when stepping between heroes while
            // the popup stays active.
            RemoveAllCards();

            this.fadeWidget.StartFadeIn();
            this.inPlayLocation.scrollView.ResetPosition();
            this.handLocation.scrollView.ResetPosition();

            // A flipped character card hides both piles; otherwise each label shows its current
            // card count, e.g. 12 cards in the deck sets the deck label to "12".
            if (heroTurnTaker.CharacterCard.IsFlipped)
            {
                this.discardPile.gameObject.SetActive(false);
                this.deck.gameObject.SetActive(false);
            }
            else
            {
                this.discardPile.gameObject.SetActive(true);
                this.discardPile.label.text = heroTurnTaker.Trash.Cards.Count().ToString();

                this.deck.gameObject.SetActive(true);
                this.deck.label.text = heroTurnTaker.Deck.Cards.Count().ToString();
                deck.UpdateSprite();
            }

            // Hidden by default; AddCards shows it again only for a pending decision that belongs
            // to this hero.
            this.actionHintLabel.gameObject.SetActive(false);

            StartCoroutine(AddCards());
        }

        IEnumerator AddCards()
        {
            // Add in the cards for play area and hand
            this.handLocation.AddCardsFromLocation(heroTurnTaker.Hand);
            // The hand is added at once, but the play area is awaited so FindCardViewsForCards
            // below can see its views.
            yield return StartCoroutine(this.inPlayLocation.AddCardsFromLocationCoroutine(heroTurnTaker.PlayArea));

            if (PendingDecisionPresentation != null)
            {
                IEnumerable<UICardView> cardViewsForCards = FindCardViewsForCards(PendingDecisionPresentation.CardChoices);
                UIGameView.Instance.HighlightAndAddDecisionToCards(cardViewsForCards, PendingDecisionPresentation);

                // Hint text appears only for a decision made by this popup's hero that also has
                // hint text set.
                if (PendingDecisionPresentation.Decision.HeroTurnTakerController != null
                    && PendingDecisionPresentation.Decision.HeroTurnTakerController.HeroTurnTaker == heroTurnTaker
                    && PendingDecisionPresentation.HeroDetailActionHintText != null)
                {
                    this.actionHintLabel.gameObject.SetActive(true);
                    this.actionHintLabel.text = PendingDecisionPresentation.HeroDetailActionHintText;
                }
            }
        }

        /// <summary>
        /// Returns the child card views that match the given cards, in the order of cards; a card
        /// with no view here is skipped, and when several views show one card only the first found
        /// is used.
        /// </summary>
        public IEnumerable<UICardView> FindCardViewsForCards(IEnumerable<Card> cards)
        {
            UICardView[] cardViews = GetComponentsInChildren<UICardView>();
            List<UICardView> actualCards = new List<UICardView>();

            foreach (Card card in cards)
            {
                UICardView correctCardView = cardViews.FirstOrDefault((UICardView v) => v.Card == card);

                if (correctCardView != null)
                {
                    actualCards.Add(correctCardView);
                }
            }

            return actualCards;
        }

        private void ShowAdjacentHero(int offset)
        {
            // Stops a running AddCards for the current hero before another hero is shown.
            StopAllCoroutines();

            IEnumerable<HeroTurnTaker> heroTurnTakers = this.heroTurnTaker.Game.HeroTurnTakers;
            int index = heroTurnTakers.IndexOf(this.heroTurnTaker).Value;

            HeroTurnTaker hero = null;

            // Steps by offset with wraparound, e.g. with three heroes, offset -1 from index 0
            // gives 2 and offset 1 from index 2 gives 0; a hero that is the active turn taker is
            // stepped past.
            do
            {
                index += offset;

                if (index < 0)
                {
                    index = heroTurnTakers.Count() - 1;
                }
                else if (index >= heroTurnTakers.Count())
                {
                    index = 0;
                }

                hero = heroTurnTakers.ElementAt(index).ToHero();
            } while (hero.IsActiveTurnTaker);

            ShowHeroDetailPopup(hero);
        }

        public void ShowNextHero()
        {
            ShowAdjacentHero(1);
        }

        public void ShowPreviousHero()
        {
            ShowAdjacentHero(-1);
        }
    }
}
