using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
	/// <summary>
	/// Base dialog for one decision: shows the title, the source and related cards at full size,
	/// pending-damage details, a hero tint and extra info, and closes on Back by hiding
	/// temporarily.
	/// </summary>
	public class UIDecisionDialog : MonoBehaviour
	{
        #region Fields

        //Button to send this decision off screen for a bit.
        public UIButton TemporaryHideButton;

		public GameObject sourceCardContainer;

		public UIPanel sourceCardPanel;

		public GameObject relatedCardContainer;

		public UIPanel relatedCardPanel;

		//This prefab is instantiated on any decision once we receive its IDealDamageInfo.
		public GameObject DealDamageInfoBoxPrefab;

		//Colored overlay sprite.
		public UISprite TintSprite;

        //Text to display on top of this dialog.
        public UILabel titleLabel;

        public UIDecisionExtraInfo DecisionExtraInfo;

        //Keep a reference to the full-sized card of the source card that the UIDecisionDialog uses.
        [NonSerialized]
        protected UICardView cardSourceView;

        //Keep a reference to the full-sized related card that the UIDecisionDialog uses.
        [NonSerialized]
        protected UICardView relatedCardView;

        //Keep a reference to the deal damage info box
        [NonSerialized]
        protected UIDealDamageInfoBox _dealDamageInfoBox;

        //The presentation this decision dialog is showing, or null if none.
        [NonSerialized]
        protected UIDecisionPresentation _presentation;

		//For card source and relatedCard
		public float FullCardHeightScaleFactor = 0.5f;
		public float FullCardWidthScaleFactor = 0.3f;

		public bool UseBlackTitleText = true;

        #endregion

        #region Methods
        void OnEnable()
        {
            MenuController.RegisterForBackButton(this);
        }

        void OnDisable()
        {
            MenuController.UnregisterForBackButton(this);
        }

        private void Update()
        {
            // Back does not answer the decision; it only hides the dialog for now.
            if(MenuController.ShouldGoBack(this))
            {
                TemporarilyHide();
            }
        }

        public void TemporarilyHide()
        {
            UIGameView.Instance.TemporarilyHideDecisionDialog(gameObject);
        }

        public virtual void ReturnFromTemporarilyHidden()
        {

        }

        //Determine if this dialog is already showing the given decision.
        public bool IsShowingDecision(UIDecisionPresentation presentation)
        {
            // An inactive dialog never counts as showing a decision, even if it still holds that
            // presentation.
            return this.gameObject.activeSelf && _presentation == presentation;
        }

        //Tell this dialog to handle the given presentation.
        public virtual void ShowDecision(UIDecisionPresentation presentation)
        {
            // Clear must run first because it restores the source card in play and destroys views
            // from the previous decision.
            Clear();
            _presentation = presentation;

            gameObject.SetActive(true);
            TemporaryHideButton.gameObject.SetActive(UIGameView.Instance.AllowTemporaryDecisionHiding());

            UpdateTitleLabel(presentation);

            //Show the source card detail.
            CardSource cardSource = presentation.Decision.CardSource;
            if (cardSource != null && cardSource.Card != null)
            {
                StartCoroutine(ShowSourceCard(cardSource.Card));
            }

            //Show the related card detail.
            if (presentation.RelatedCard != null && (cardSource == null || presentation.RelatedCard != cardSource.Card))
            {
                StartCoroutine(ShowRelatedCard(presentation.RelatedCard));
            }

            if (DealDamageInfoBoxPrefab != null)
            {
                // Check decision for dealdamageinfo, set action if found
                if (presentation.Decision.GameAction is DealDamageAction || presentation.Decision.DealDamageInfo != null)
                {
                    DealDamageAction action = null;
                    if(presentation.Decision.GameAction is DealDamageAction)
                    {
                        action = presentation.Decision.GameAction as DealDamageAction;
                    }
                    if(presentation.Decision.DealDamageInfo != null)
                    {
                        // When both exist, the first DealDamageInfo entry overrides the game
                        // action; an empty list keeps the game action.
                        var damageAction = presentation.Decision.DealDamageInfo.FirstOrDefault();
                        if (damageAction != null)
                        {
                            action = damageAction;
                        }
                    }

                    if(action != null)
                    {
                        // Instantiate DealDamageInfoBox
                        GameObject dealDamageInfoGO = NGUITools.AddChild(this.gameObject, DealDamageInfoBoxPrefab);
                        _dealDamageInfoBox = dealDamageInfoGO.GetComponent<UIDealDamageInfoBox>();
                        // One depth above this dialog's panel so the info box draws on top of it.
                        _dealDamageInfoBox.Panel.depth = this.GetComponent<UIPanel>().depth + 1;
                        _dealDamageInfoBox.ConfigureWithAction(action);
                    }
                }
            }

            //Show the hero color tint if present.
            if (TintSprite != null)
			{
				HeroTurnTakerController source = presentation.Decision.HeroTurnTakerController;
				if (source != null)
				{
					string hex = source.TurnTaker.BackgroundColor;
					if (!string.IsNullOrEmpty(hex))
					{
						// Only the hue comes from the hero colour; the sprite's own alpha is kept.
						float alpha = TintSprite.alpha;
						TintSprite.color = HexColor.HexToRGB(hex);
						TintSprite.alpha = alpha;
					}
				}
			}
			
			if (DecisionExtraInfo != null)
			{
				//Show extra info for the decision if it has any.
				Func<string> info = presentation.Decision.ExtraInfo;
				// ExtraInfo is called here and again in ShowForDecision, so it should return the
				// same text each time.
				if (info != null && !string.IsNullOrEmpty(info()))
				{
					DecisionExtraInfo.ShowForDecision(presentation.Decision);
				}
				else
				{
					DecisionExtraInfo.gameObject.SetActive(false);
				}
			}
		}

		//Clear this dialog and hide it.
		public virtual void Clear()
		{
			_presentation = null;
			
			// The source card was hidden in play by ShowSourceCard; it must be shown again before
			// its view is destroyed, or it stays invisible.
			if (cardSourceView != null)
			{
				//Show the source card's view in play again.
				UIPlayCardAction playCardAction = UIGameActionFactory.Instance.GetComponent<UIPlayCardAction>();
				playCardAction.ShowCardViewForCard(cardSourceView.Card);

				//Clean up the UICardView we were showing.
				UICardViewFactory.DestroyCardView(cardSourceView);
				cardSourceView = null;
			}

			if (relatedCardView != null)
			{
				UICardViewFactory.DestroyCardView(relatedCardView);
				relatedCardView = null;
			}

			if (_dealDamageInfoBox != null)
			{
				Destroy(_dealDamageInfoBox.gameObject);
				_dealDamageInfoBox = null;
			}
		}

		//Get the cardView for a card that should be shown full size.
		protected UICardView ShowFullCard(Card card, GameObject container, UIPanel panel, bool? overrideFlipped = null)
		{
			if (container != null && panel != null)
			{
				UICardViewFactory.CardType cardType = UICardViewFactory.CardType.FullCard;

                GameObject cardGO = UICardViewFactory.CreateCard(card, cardType, panel.gameObject, true, true, false, false, true, overrideFlipped, null, true, true, true);
				UICardView cardView = cardGO.GetComponent<UICardView>();
				PositionFullCardView(cardView, container);

				//Set up the ability to zoom on the full card
				if (cardView.GetComponent<UIShowFullCard>() == null && cardView.resizeWidget != null)
				{
					// Zoom is added only once, and only when the view has a resize widget to
					// attach it to.
					UIShowFullCard showFullCard = cardView.resizeWidget.gameObject.AddComponent<UIShowFullCard>();
					showFullCard.cardView = cardView;
					showFullCard.FullCardPanelPrefab = UIGameView.Instance.FullCardPanelPrefab;
					showFullCard.FullCardPanelPortraitPrefab = UIGameView.Instance.FullCardPanelPortraitPrefab;
					showFullCard.ShowSpecialStrings = true;
				}
				return cardView;
			}
			return null;
		}

		protected IEnumerator ShowSourceCard(Card card)
		{
			//Hide the source card's view in play while it is shown full size.
			UIPlayCardAction action = UIGameActionFactory.Instance.GetComponent<UIPlayCardAction>();
			// Hidden before the frame wait so the card never appears in play and full size at the
			// same time.
			action.HideCardViewForCard(card);

			yield return new WaitForEndOfFrame();

			//Closed hand only cards should always be showed face-up
			bool? overrideFlipped = null;
			// Closed-hand cards that are not character cards are forced face-up here.
			if (MultiplayerManager.IsClosedHandView(card) && !card.IsCharacter)
			{
				overrideFlipped = false;
			}
			cardSourceView = ShowFullCard(card, sourceCardContainer, sourceCardPanel, overrideFlipped);
		}

		protected virtual void PositionFullCardView(UICardView view, GameObject container)
		{
			if (view != null && view.resizeWidget != null)
			{
				//Scale the card
				ScaleFullCard(view);
			}
		}

		/// <summary>
		/// Scales the card to a share of the screen: in landscape, height 0.5 of a 1080-pixel
		/// screen gives 540; a card 360 pixels tall gets ratio 1.5. Portrait uses width and the
		/// width factor instead.
		/// </summary>
		protected void ScaleFullCard(UICardView view)
        {
			UIWidget widget = view.resizeWidget;
			float ratio = 1.0f;
			if (GameConstants.IsLandscape)
			{
				// Dividing by the pixel size adjustment converts widget units to screen pixels
				// before comparing with Screen.height.
				float cardHeight = widget.height / UIRoot.GetPixelSizeAdjustment(view.gameObject);

				float maxCardHeight = UnityEngine.Screen.height * FullCardHeightScaleFactor;
				ratio = maxCardHeight / cardHeight;
			}
			else
			{
				float cardWidth = widget.width / UIRoot.GetPixelSizeAdjustment(view.gameObject);
				float maxCardWidth = UnityEngine.Screen.width * FullCardWidthScaleFactor;
				ratio = maxCardWidth / cardWidth;
			}
			view.transform.localScale = new Vector3(ratio, ratio, 1);
		}

		protected IEnumerator ShowRelatedCard(Card card)
		{
			yield return new WaitForEndOfFrame();
			relatedCardView = ShowFullCard(card, relatedCardContainer, relatedCardPanel);
		}

        protected bool ShouldUseVotingTitle(UIDecisionPresentation presentation)
        {
			// Voting text applies in online play when the decision's hero belongs to another
			// player who is AFK.
			return  MultiplayerManager.IsInRoom &&
					presentation.Decision.HeroTurnTakerController != null &&
					!MultiplayerManager.IsControllingHero(presentation.Decision.HeroTurnTakerController.HeroTurnTaker.Identifier) &&
					MultiplayerManager.IsAfk(presentation.Decision.HeroTurnTakerController.HeroTurnTaker);
		}

		protected void UpdateTitleLabel(UIDecisionPresentation presentation)
        {
			if (titleLabel != null)
			{
				string title = presentation.Title;
				// The text for other players takes precedence over the voting text.
				if (presentation.IsUnilateralDecisionForAnotherPlayer)
				{
					title = presentation.TextForOtherPlayers;
				}
				else if (ShouldUseVotingTitle(presentation))
                {
					title = presentation.TextForVotingPlayers;
				}

				if (UseBlackTitleText)
                {
					// NGUI colour markup: black text, with [-] restoring the previous colour.
					title = "[000000]" + title + "[-]";
				}

				titleLabel.text = title;
			}
		}

		//Just for the Legacy Character Card Update Text Button
		public virtual void UpdatePresentationText()
		{
			if(_presentation != null)
			{
				_presentation.UpdatePresentationText();
				UpdateTitleLabel(_presentation);
			}
		}

		public virtual IEnumerator DecisionAnswered()
		{
			yield return null;
		}
		#endregion
	}
}
