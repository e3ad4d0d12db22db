/*
 * Shows a card-choice decision as a scrollable row of card views for the player to pick from, then
 * a confirm area with a full-size card and a damage preview. ShowDecision resets per-decision
 * state and starts the AddChoices coroutine. AddChoices may hold some choices back behind a
 * show-all button, orders the rest and adds their views across frames, wiring each view to
 * OnAnswerSelected. OnAnswerSelected highlights the pick, relabels and arms the confirm controls
 * with its answer index, shows the confirm card or skip text, and rebuilds the damage preview
 * through UpdateCalculationTable. hiddenCards, cardConfirmView, decisionObjects and
 * CurrentDamagePreviewPage carry state between these calls, and Clear tears it down and stops the
 * coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using UnityEngine;


namespace Handelabra.Sentinels.View
{
	
	
	/// <summary>
	/// Reads the current decision through _presentation, which comes from UIDecisionDialog and is
	/// passed there by ShowDecision before any choices are built.
	/// </summary>
	public class UIDecisionWindow : UIDecisionDialog
	{
		public UIScrollView scrollView;
		public UICardLocation decisionCardLocation;
		public UIButton AutoDecideButton;
		public UILabel AutoDecideLabel;
		public UIDecisionAnswer AutoDecideAnswer;
		public GameObject ConfirmArea;
		public GameObject ConfirmButtonBackground;
		public UIButton ConfirmButton;
		public UILabel ConfirmButtonLabel;
		public UIPanel ConfirmPanel;
		public UISprite ConfirmAreaSprite;
		public GameObject DamageContainer;
		public UISprite DamageTypeSprite;
		public UILabel DamageAmountLabel;
		public UIButton ShowAllTargetsButton;
		public UIDamageModifierList DamageModifierList;
		/// <summary>
		/// Instantiated once per decision that allows skipping, to act as the extra skip answer at
		/// the top of the card row.
		/// </summary>
		public Transform SkipButtonSmallCardPrefab;
		public UIWidget SkipConfirmContainer;
		public UILabel SkipConfirmLabel;
		public UIButton DamagePreviewNextButton;
		public UIButton DamagePreviewPreviousButton;

		/// <summary>
		/// Every object that carries a UIDecisionAnswer for the current decision, skip button
		/// included. OnAnswerSelected walks this list to move the highlight, and Clear empties it.
		/// </summary>
		[NonSerialized]
		protected List<GameObject> decisionObjects = new List<GameObject>();

		/// <summary>
		/// Page of the damage preview being shown. 0 is the primary damage, and n &gt; 0 is the nth
		/// follow-up damage or DealDamageInfo entry. It is only raised above 0 when a previous
		/// button is shown.
		/// </summary>
		[NonSerialized]
		public int CurrentDamagePreviewPage;

		/// <summary>
		/// Full-size copy of the selected card in the confirm panel. It is replaced on each pick
		/// and, when set, decides how GoToDamagePreviewPage pages the preview.
		/// </summary>
		[NonSerialized]
		private UICardView cardConfirmView;

		/// <summary>
		/// Cards held back by HideSomeInitialCards until ShowAllTargets adds them. It is null
		/// whenever nothing is held back.
		/// </summary>
		[NonSerialized]
		private IEnumerable<Card> hiddenCards;

		/// <summary>
		/// True only after AddChoices has run to its end, or right away for an unhandled decision
		/// type. ReturnFromTemporarilyHidden rebuilds the decision while it is still false.
		/// </summary>
		[NonSerialized]
		private bool finishedShowing;

		public override void ShowDecision(UIDecisionPresentation presentation)
		{
			// Cleared before anything else, so a coroutine stopped part way leaves the window
			// marked unfinished.
			this.finishedShowing = false;
			base.ShowDecision(presentation);
			// Drops any cards held back by the previous decision so the show-all button can't add
			// them to this one.
			this.hiddenCards = null;
			this.ShowAllTargetsButton.gameObject.SetActive(false);
			NGUITools.SetActive(this.AutoDecideButton.gameObject, presentation.AllowAutoDecide);
			NGUITools.SetActive(this.AutoDecideAnswer.VoteMarker.gameObject, false);
			if (presentation.AllowAutoDecide)
			{
				this.AutoDecideLabel.text = presentation.AutoDecideText;
				this.AutoDecideAnswer.DecisionPresentation = presentation;
				if (UIGameView.Instance.IsTutorialMode)
					UIGameView.Instance.ShowTutorialHintArrow(this.AutoDecideButton.gameObject, presentation, null);
			}

			// Button wording: a player who may decide alone gets "confirm". With no hero
			// controller, or when that hero's player is away, the choice becomes a "vote".
			// Otherwise the player can only "suggest".
			if (presentation.AllowedToMakeDecisionUnilaterally)
			{
				this.ConfirmButtonLabel.text = "confirm";
			}
			else if (presentation.Decision.HeroTurnTakerController == null || MultiplayerManager.IsAfk(presentation.Decision.HeroTurnTakerController.HeroTurnTaker))
			{
				this.ConfirmButtonLabel.text = "vote";
			}
			else
			{
				this.ConfirmButtonLabel.text = "suggest";
			}

			this.decisionCardLocation.CombineMultipleCopies = presentation.CombineMultipleCardCopies;
			// Only these three decision types get card views. Any other type logs a warning and
			// counts as finished, so ReturnFromTemporarilyHidden won't keep trying to show it.
			if (presentation.Decision is SelectCardDecision || presentation.Decision is UsePowerDecision || presentation.Decision is ActivateAbilityDecision)
			{
				this.scrollView.ResetPosition();
				StartCoroutine(AddChoices());
			}
			else
			{
				Debug.LogWarning("Unhandled decision in ShowDecision: " + presentation.Decision);
				this.finishedShowing = true;
			}
		}

		/// <summary>
		/// Coroutine that builds the choice row. It reads damage details, may hold back some cards,
		/// picks an order, then adds one view per frame. It adds the skip answer at the end and
		/// only then sets finishedShowing.
		/// </summary>
		private IEnumerator AddChoices()
		{
			IEnumerable<Card> choices = this._presentation.CardChoices;
			DamageSource source = null;
			// Defaults to a function returning null for every card rather than a null delegate, so
			// the damage block test below depends on a source replacing it.
			Func<Card, int?> dynamicAmount = (Card c) => null;
			DamageType? damageType = null;
			bool? isIrreducible = null;

			// Damage details come from the first source that exists, in this order: a target
			// decision itself, a DealDamageAction game action, or the first DealDamageInfo entry.
			if (_presentation.Decision is SelectCardDecision selectCard)
			{
				if (selectCard is SelectTargetDecision selectTarget)
				{
					source = selectTarget.DamageSource;
					dynamicAmount = selectTarget.DynamicAmount;
					damageType = selectTarget.DamageType;
					isIrreducible = selectTarget.IsIrreducible;
				} 
				else if (selectCard.GameAction != null && selectCard.GameAction is DealDamageAction action)
				{
					source = action.DamageSource;
					dynamicAmount = action.DynamicOriginalAmount;
					damageType = action.OriginalDamageType;
					isIrreducible = action.IsIrreducible;
					// An unknown damage type is cleared so the preview shows the "Unknown" sprite
					// instead of a guessed type.
					if (action.UnknownDamageType)
					{
						damageType = null;
					}
				}
				else if (selectCard.DealDamageInfo != null)
				{
					var damageInfo = selectCard.DealDamageInfo.FirstOrDefault();
					if (damageInfo != null)
					{
						source = damageInfo.DamageSource;
						dynamicAmount = damageInfo.DynamicOriginalAmount;
						damageType = damageInfo.OriginalDamageType;
						isIrreducible = damageInfo.IsIrreducible;
						if (damageInfo.UnknownDamageType)
						{
							damageType = null;
						}
					}
				}

				Card damageSource = source?.Card;				
				IEnumerable<Card> cardsToInitiallyHide = this.CardsToInitiallyHide(_presentation, damageSource);

				// The damage block appears when there is an amount function and at least one of
				// type, source or irreducibility is known.
				if (dynamicAmount != null && (damageType.HasValue || source != null || isIrreducible.HasValue))
				{
					// Show Dealing Damage Block
					DamageContainer.SetActive(true);

					// Target decisions go through the paged overload, starting at page 0, so
					// follow-up damage can get next and previous buttons.
					if (selectCard is SelectTargetDecision)
					{
						ShowOriginalDamage(selectCard as SelectTargetDecision);
					}
					else
					{
						ShowOriginalDamage(dynamicAmount, damageType, isIrreducible);
					}

					// Hiding only happens when it leaves at least one card visible. For example,
					// with 5 choices and 2 to hide, 3 are shown. If all 5 would be hidden, all 5
					// are shown.
					if (cardsToInitiallyHide != null && cardsToInitiallyHide.Count() > 0 && cardsToInitiallyHide.Count() < choices.Count())
					{
						choices = this.HideSomeInitialCards(choices, cardsToInitiallyHide, "Show All Targets");
					}
				}
				else
				{
					DamageContainer.SetActive(false);

					if (cardsToInitiallyHide != null &&
						cardsToInitiallyHide.Count() > 0 && cardsToInitiallyHide.Count() < choices.Count())
					{
						string label = "Show All Cards";
						// Target-like selections get the "Targets" wording on the show-all button,
						// and everything else gets "Cards".
						if (selectCard.SelectionType == SelectionType.SelectTarget ||
							selectCard.SelectionType == SelectionType.DestroyTarget ||
							selectCard.SelectionType == SelectionType.RedirectTarget ||
							selectCard.SelectionType == SelectionType.GainHP)
						{
							label = "Show All Targets";
						}

						choices = this.HideSomeInitialCards(choices, cardsToInitiallyHide, label);
					}
				}
			}

			bool ordered = false;
			// A decision that asks to keep its card order skips all the sorting below.
			if (_presentation.Decision is SelectCardDecision selectCardDecision && selectCardDecision.MaintainCardOrder)
			{
				ordered = true;
			}

			IEnumerable<Location> locations = choices.Select(c => c.Location).Distinct();

			// When every choice sits in one location, the sort follows how that location is laid
			// out.
			if (locations.Count() == 1 && !ordered)
			{
				Location location = locations.First();

				if (location.IsHand || location.IsDeck || location.IsUnderCard)
				{
					// Order alphabetically, like they are in your hand
					choices = choices.OrderBy(c => c.Identifier).ThenBy(c => c.InstanceIndex);
					ordered = true;

				} else if (location.IsTrash)
				{
					// Order by position in the trash, descending
					choices = choices.OrderBy(c => location.Cards.IndexOf(c)).Reverse();
					ordered = true;

				} else if (location.IsPlayArea)
				{
					// Order by play index
					choices = choices.OrderBy(c => c.PlayIndex);
					ordered = true;

				} else
				{
					// Order by their order in the location
					choices = choices.OrderBy(c => location.Cards.IndexOf(c));
					ordered = true;
				}
			}

			if (!ordered)
			{
				// Choices from several locations sort by play index only when every card has one.
				// A single card without a play index sends the whole set to identifier order.
				if (choices.All(c => c.PlayIndex.HasValue))
				{
					// Order by card play index
					choices = choices.OrderBy(c => c.PlayIndex);
					ordered = true;

				}
				else
				{
					// Otherwise order by identifier
					choices = choices.OrderBy(c => c.Identifier);
					ordered = true;
				}
			}

			bool showParents = true;
			// Several choices all under the same card don't each show that parent card.
			if (locations.Count() == 1 && choices.Count() > 1  && locations.First().IsUnderCard)
			{
				showParents = false;
			}

			ConfirmArea.SetActive(true);

			bool first = true;
			// Counts how often each card has come up so far in choices. The first time is 0 and
			// the next is 1, so repeated entries of one card can map to different answer indexes.
			Dictionary<Card, int> copyIndex = new Dictionary<Card, int>();
			bool isDuplicate = false;

			// Track card views already added so a duplicate does not wait a frame
			List<UICardView> cardViews = new List<UICardView>();
			
			foreach (Card card in choices)
			{
				isDuplicate = false;

				int index = -1;
				if (copyIndex.ContainsKey(card))
				{
					copyIndex[card]++;
				}
				else
				{
					copyIndex.Add(card, 0);
				}
				
				// Each repeated power card maps to its own power answer. powerIndex is the card's
				// first position in PowerChoices. Example: a card listed 3 times with powerIndex 4
				// gets 4, 5, 6 when its powers come from the card source, and 6, 5, 4 otherwise
				// (total 2, so 4+2-0 = 6 for the first copy).
				if (_presentation.Decision is UsePowerDecision)
				{
					int total = choices.Where(c => c == card).Count() - 1;
					var powerIndex = _presentation.PowerChoices.Select(p => p.CardController.Card).IndexOf(card);
					if (powerIndex.HasValue)
					{
						if ((_presentation.PowerChoices.Any(p => p.CardController.Card == card && p.IsContributionFromCardSource)))
						{
							index = powerIndex.Value + copyIndex[card];
						}
						else
						{
							index = powerIndex.Value + total - copyIndex[card];
						}
					}
					else
					{
						Debug.LogWarning("Could not find card in power choices: " + card);
					}
				}
				else
				{
					// Other decisions use the card's first position in CardChoices, so repeated
					// entries of a card share one answer index.
					index = _presentation.CardChoices.IndexOf(card);
				}

				if (index >= 0)
				{
					var cardView = this.AddCardView(card, this._presentation, index, showParents);
					// When AddCardViewForCard hands back a view that was already added, the card
					// counts as a duplicate and the loop moves on without waiting a frame.
					if (!cardViews.Contains(cardView))
					{
						cardViews.Add(cardView);	
					} else
					{
						isDuplicate = true;
					}

					// Unselectable cards stay visible but dimmed. A lone selectable choice is
					// preselected through the same path a click would take.
					if (!UIGameView.Instance.CanSelectCardForDecisionPresentation(card, this._presentation))
					{
						cardView.SetDimmed(true);
					}
					else if (choices.Count() == 1)
					{
						Debug.Log("Only possibility is: " + choices.First().Title + ". Auto-selecting it.");
						this.OnAnswerSelected(cardView.GetComponent<UIDecisionAnswer>());
					}

					// The tutorial points only at a selectable non-hero card, and only when there
					// is a real choice and no auto-decide button that already has an arrow.
					if (UIGameView.Instance.CanSelectCardForDecisionPresentation(card, this._presentation) && 
						UIGameView.Instance.IsTutorialMode && !card.IsHero && choices.Count() != 1 && !this._presentation.AllowAutoDecide)
					{
						UIGameView.Instance.ShowTutorialHintArrow(cardView.gameObject, this._presentation, TutorialInteractionHint.SingleClick);
					}

					// The scroll view is reset once the first view exists, so the row starts at
					// its beginning.
					if (first)
					{
						this.scrollView.ResetPosition();
						first = false;
					}
				}
				else
				{
					Debug.LogWarning("No answer index, not adding a card view.");
				}

				// Yielding after each new view spreads view creation over several frames instead
				// of building them all in one.
				if (!isDuplicate)
				{
					yield return null;
				}
			}

			UpdateKeyboardShortcuts(this.decisionCardLocation.GetOrderedCardViews());
			// The skip answer uses AnswerIndex -1 and turns double click off. OnAnswerSelected
			// treats a view with no Card as this skip answer.
			if (this._presentation.AllowSkip)
			{
				Transform skipButton = UnityEngine.Object.Instantiate(this.SkipButtonSmallCardPrefab);
				skipButton.gameObject.SetActive(true);
				UICardView cardView = skipButton.GetComponent<UICardView>();
				cardView.TitleLabel.text = this._presentation.SkipText;
				this.decisionCardLocation.AddExistingCardView(skipButton.GetComponent<UICardView>(), UICardLocation.DepthLocation.TOP);
				UIDecisionAnswer decisionAnswer = skipButton.gameObject.AddComponent<UIDecisionAnswer>();
				decisionAnswer.VoteMarker = cardView.VoteMarker;
				decisionAnswer.DecisionPresentation = this._presentation;
				decisionAnswer.AllowSelect = true;
				decisionAnswer.AnswerIndex = -1;
				decisionAnswer.SupportDoubleClick = false;
				decisionAnswer.OnSelected += this.OnAnswerSelected;
				this.decisionObjects.Add(skipButton.gameObject);

				// Skip without confirmation when all choices are heroes and the damage source is a hero
				// or the decision would destroy a card,
				// OR
				// when no choice is a hero and the decision would heal.
				if (
						(
							choices.All(c => c.IsHero) &&
							(
								(source != null && source.IsHero) ||
								this._presentation.Decision.SelectionType == SelectionType.DestroyCard
							)
						)
						||
						(
							choices.All(c => !c.IsHero) &&
							this._presentation.Decision.SelectionType == SelectionType.GainHP
						)
					)
				{
					// Selecting through OnAnswerSelected highlights the skip view and fills the
					// confirm area with the skip text, just as a click on it would.
					this.OnAnswerSelected(decisionAnswer);
				}
			}

			// Skipped when Clear stops the coroutine first, which leaves the flag false.
			this.finishedShowing = true;
		}
		
		/// <summary>
		/// Builds a view for one choice and gives it an answer component carrying the index that
		/// OnAnswerSelected and the confirm controls later submit. A null answerIndex leaves the
		/// component's own AnswerIndex and only logs a warning.
		/// </summary>
		private UICardView AddCardView(Card card, UIDecisionPresentation presentation, int? answerIndex, bool showParent = true)
		{
			UICardView cardView = this.decisionCardLocation.AddCardViewForCard(card, UICardLocation.DepthLocation.TOP, true, showParent, true, null, true);
			GameObject cardObject = cardView.gameObject;
			// Reuses an answer component the view already has, which covers the case where the
			// location returns an existing view for a repeated card.
			UIDecisionAnswer decisionAnswer = cardObject.AddMissingComponent<UIDecisionAnswer>();
			decisionAnswer.VoteMarker = cardView.VoteMarker;
			decisionAnswer.DecisionPresentation = presentation;
			if (answerIndex.HasValue)
			{
				decisionAnswer.AnswerIndex = answerIndex.Value;
			}
			else
			{
				Debug.LogWarning("No answer index!", decisionAnswer);
			}
			decisionAnswer.AllowSelect = true;
			decisionAnswer.OnSelected += this.OnAnswerSelected;
			// Appending the answer index to the object's name tells apart objects made for the
			// same card.
			cardObject.name += decisionAnswer.AnswerIndex;
			this.decisionObjects.Add(cardObject);
			return cardView;
		}

		private IEnumerator StressTestChooseAnswer(IDecision decision)
		{
			yield return new WaitForSeconds(1f);
			if (decision.AllowAutoDecide)
			{
				decision.AutoDecide();
			}
			else
			{
				decision.ChooseIndex(0);
			}
			yield break;
		}

		/// <summary>
		/// If AddChoices never finished, for example because it was stopped while the window was
		/// hidden, the whole decision is rebuilt from the start. A finished window is left as it
		/// is.
		/// </summary>
		public override void ReturnFromTemporarilyHidden()
		{
			if (finishedShowing)
				return;
			
			ShowDecision(_presentation);
		}

		/// <summary>
		/// Picks which choices to hold back at first, or returns null for none. Nothing is held
		/// back when auto-decide is allowed. The result is a lazy Where over CardChoices, so it is
		/// evaluated each time callers count it.
		/// </summary>
		private IEnumerable<Card> CardsToInitiallyHide(UIDecisionPresentation presentation, Card damageSource = null)
		{
			IEnumerable<Card> candidateCards = null;
			if (!presentation.AllowAutoDecide && 
				presentation.CardChoices.Any(c => !c.IsHero)
				&& presentation.CardChoices.Any(c => c.IsHero)
				)
			{ // Mixed Card Types Available
				// Mixed heroes and non-heroes: when a hero is the damage source, the hero cards
				// are held back.
				if (damageSource != null)
				{
					if (damageSource.IsHero)
					{
						candidateCards = presentation.CardChoices.Where(c => c.IsHero);
					}
				}
				else
				{
					// Destroy selections from a hero card hold back the hero cards.
					if (presentation.Decision.SelectionType == SelectionType.DestroyCard ||
						presentation.Decision.SelectionType == SelectionType.DestroyTarget)
					{
						if (presentation.Decision.CardSource != null && presentation.Decision.CardSource.Card.IsHero)
						{
							candidateCards = presentation.CardChoices.Where(c => c.IsHero);
						}
					}
					else if (presentation.Decision.SelectionType == SelectionType.GainHP)
					{ 
						// Healing holds back non-heroes and heroes already at full HP. For
						// example, a hero at 10/10 is hidden and a hero at 6/10 stays.
						candidateCards = presentation.CardChoices.Where(c =>
						{
							return !c.IsHero || c.HitPoints == c.MaximumHitPoints;
						});
					}
					else if (presentation.Decision.SelectionType == SelectionType.RedirectTarget)
					{
						candidateCards = presentation.CardChoices.Where(c => !c.IsHero);
					}
					else if (presentation.Decision.SelectionType == SelectionType.RedirectDamage && 
							presentation.Decision is SelectCardDecision selectDecision)
					{
						CardSource cardSource = presentation.Decision.CardSource;
						if (cardSource != null && cardSource.Card != null)
						{
							Card card = cardSource.Card;

							// Redirect choices depend on the source card: a construct holds back
							// non-heroes, and a link holds back heroes.
							if (card.IsConstruct)
							{
								candidateCards = presentation.CardChoices.Where(c => !c.IsHero);
							}
							else if (card.IsLink)
							{
								candidateCards = presentation.CardChoices.Where(c => c.IsHero);
							}
						}
					}
				}
			}
			else if (!presentation.AllowAutoDecide && presentation.CardChoices.All(c => c.IsHero))
			{ // Hero-only options
				// With only heroes to pick from, healing holds back heroes at full HP, and a
				// DecreaseHP selection holds back the card that caused it.
				if (presentation.Decision.SelectionType == SelectionType.GainHP)
				{
					candidateCards = presentation.CardChoices.Where(c => c.HitPoints == c.MaximumHitPoints);
				}
				else if (presentation.Decision.CardSource != null && presentation.Decision.SelectionType == SelectionType.DecreaseHP)
				{
					candidateCards = presentation.CardChoices.Where(c => presentation.Decision.CardSource.Card == c);
				}
			}

			return candidateCards;
		}

		/// <summary>
		/// Returns the choices minus the held-back cards and records the held-back list for
		/// ShowAllTargets. Except also collapses repeated entries, so each remaining card is listed
		/// once.
		/// </summary>
		private IEnumerable<Card> HideSomeInitialCards(IEnumerable<Card> originalChoices, IEnumerable<Card> choicesToHide, string buttonText)
		{
			List<Card> candidateCards = originalChoices.Except(choicesToHide).ToList();
			hiddenCards = choicesToHide.ToList();

			// Don't show this button in tutorial mode.
			if (!UIGameView.Instance.IsTutorialMode)
			{
				// Update show all button with context-sensitive label
				var label = ShowAllTargetsButton.GetComponentsInChildren<UILabel>(true).FirstOrDefault();
				if (label != null)
				{
					label.text = buttonText;
				}

				// Activate the show all button.
				ShowAllTargetsButton.gameObject.SetActive(true);
			}

			return candidateCards;
		}

		/// <summary>
		/// Scales the full card only when it has a resize widget. A view without one, or a null
		/// view, is left in place.
		/// </summary>
		protected override void PositionFullCardView(UICardView view, GameObject container)
		{
			if (view != null && view.resizeWidget != null)
			{
				ScaleFullCard(view);
			}
		}

		/// <summary>
		/// Page 0 shows the target decision's own damage, and page n shows follow-up entry n-1.
		/// Next shows while the follow-up count is above the page: with 2 follow-ups, next shows on
		/// pages 0 and 1 but not on page 2.
		/// </summary>
		private void ShowOriginalDamage(SelectTargetDecision selectTarget, int damagePage = 0)
		{
			CurrentDamagePreviewPage = damagePage;

			Func<Card, int?> amount = selectTarget.DynamicAmount;
			DamageType? damageType = selectTarget.DamageType;
			bool isIrreducible = selectTarget.IsIrreducible;
			bool displayPreviousButton = false;
			bool displayNextButton = false;
			if (selectTarget.FollowUpDamageInformation != null)
			{
				if (selectTarget.FollowUpDamageInformation.Count() > damagePage)
				{
					displayNextButton = true;
				}
				if (damagePage > 0 && selectTarget.FollowUpDamageInformation.Count() >= damagePage)
				{
					DealDamageAction action = selectTarget.FollowUpDamageInformation.ElementAt(damagePage - 1);
					displayPreviousButton = damagePage > 0;
					amount = action.DynamicAmount;
					damageType = action.DamageType;
					isIrreducible = action.IsIrreducible;
					if (action.UnknownDamageType)
					{
						damageType = null;
					}
				}
			}

			ShowOriginalDamage(amount, damageType, isIrreducible, displayPreviousButton, displayNextButton);
		}

		/// <summary>
		/// Shows unmodified damage. The amount is asked for with a null card, so it doesn't depend
		/// on any target, and null gives "?". The colours go back to the unchanged gradient because
		/// no modifiers apply.
		/// </summary>
		private void ShowOriginalDamage(Func<Card,int?> amount, DamageType? damageType, bool? isIrreducible, bool showPreviousButton = false, bool showNextButton = false)
		{
			DamagePreviewNextButton.gameObject.SetActive(showNextButton);
			DamagePreviewPreviousButton.gameObject.SetActive(showPreviousButton);
			
			if (damageType.HasValue)
			{
				// The sprite name is the damage type's enum name, and null falls back to the
				// "Unknown" sprite.
				DamageTypeSprite.spriteName = damageType.ToString();
			}
			else
			{
				DamageTypeSprite.spriteName = "Unknown";
			}
			
			if (isIrreducible.HasValue && isIrreducible.Value == true)
			{
				DamageAmountLabel.effectColor = GameConstants.DamageIrreducibleOutlineColor;
			}
			else
			{
				DamageAmountLabel.effectColor = GameConstants.DamageNormalOutlineColor;
			}
			
			DamageAmountLabel.gradientTop = GameConstants.DamageUnchangedTopColor;
			DamageAmountLabel.gradientBottom = GameConstants.DamageUnchangedBottomColor;
			
			if (amount != null && amount.Invoke(null).HasValue)
			{
				DamageAmountLabel.text = amount.Invoke(null).Value.ToString();
			}
			else
			{
				DamageAmountLabel.text = "?";
			}
		}

		/// <summary>
		/// Handles a pick from any answer view. It walks every decision object so that exactly the
		/// chosen one ends up highlighted. A valid pick arms the confirm controls, and an invalid
		/// one plays the error effect and clears the highlight.
		/// </summary>
		private void OnAnswerSelected(UIDecisionAnswer answer)
		{						
			foreach (GameObject decisionObject in this.decisionObjects)
			{
				UICardView cardView = decisionObject.GetComponent<UICardView>();
				if (cardView != null)
				{				
					bool isSelected = decisionObject == answer.gameObject;					
					cardView.SetHighlighted(isSelected);					
					if (isSelected)
					{
						UIGameView.Instance.RemoveTutorialHintArrow();

						bool canSelect = false;
						if (cardView.Card == null)
						{
							// The skip answer can be chosen when there are no restricted choices
							// or when the choices are restricted to skipping.
							canSelect = this._presentation.RestrictedCardChoices == null || this._presentation.RestrictedToSkip;
						}
						else
						{
							canSelect = UIGameView.Instance.CanSelectCardForDecisionPresentation(cardView.Card, this._presentation);
						}

						if (canSelect)
						{
							if (UIGameView.Instance.IsTutorialMode)
							{
								UIGameView.Instance.RemoveTutorialHintArrow();
								UIGameView.Instance.ShowTutorialHintArrow(this.ConfirmButton.gameObject, this._presentation, null);
							}

							EffectsHelper.PlaySelectEffect();
							IDecision decision = answer.DecisionPresentation.Decision;
							IEnumerable<Power> filteredPowerChoices = null;							
							HeroTurnTakerController htt = decision.HeroTurnTakerController;
							if (decision is UsePowerDecision)
							{
								string voteFor = "use";
								string orderString = string.Empty;
								// In a multiplayer room, using a power of a hero the local player
								// doesn't control becomes a vote.
								if (MultiplayerManager.IsInRoom && htt != null && !MultiplayerManager.IsControllingHero(htt.HeroTurnTaker.Identifier))
								{
									voteFor = "vote for";
								}
								
								ReadOnlyCollection<Card> cardChoices = answer.DecisionPresentation.CardChoices;
								IEnumerable<Power> fullPowerChoices = answer.DecisionPresentation.PowerChoices;							
								if (cardView.Card != null && cardChoices.Count(c => c == cardView.Card) > 1)
								{								
									// For cards that we've repeated in the list, we need to look up the power by total (e.g. 1st, ... 3rd, 4th)
									int firstIndexOfCard = cardChoices.IndexOf(cardView.Card);								
									// Works out which copy of a repeated card was chosen. Example:
									// the card sits at indexes 2, 3, 4 and answer 3 gives the 2nd.
									int answerOptionIndex = answer.AnswerIndex - firstIndexOfCard + 1;								
									filteredPowerChoices = fullPowerChoices.Where(p => p.CardController.Card == cardView.Card && p.IsContributionFromCardSource);
									if (filteredPowerChoices.Count() > 0)
									{
										// For power choices, we do the index starting at the end
										int lastIndexOfCard = firstIndexOfCard + cardChoices.Where(c => c == cardView.Card).Count() - 1;									
										// Counting from the last copy instead, answer 3 of indexes
										// 2 to 4 gives 4-3+1 = 2, and answer 4 gives 1. The
										// filtered contribution powers are also handed to the
										// confirm card below.
										answerOptionIndex = lastIndexOfCard - answer.AnswerIndex + 1;
									}
									orderString = answerOptionIndex.ToOrdinalString() + " ";
								}
								else if (cardView.Card != null && cardView.Card.NumberOfPowers > 1)
								{							
									// A card with several powers but one entry takes its ordinal
									// from the first matching power's Index + 1.
									var power = fullPowerChoices.Where(p => p.CardController.Card == cardView.Card).FirstOrDefault();
									if (power != null)
									{
										orderString = (power.Index + 1).ToOrdinalString() + " ";
									}
								}
								
								// The label is the verb, an optional ordinal with its trailing
								// space, and "power", for example "use power" when no ordinal
								// applies.
								this.ConfirmButtonLabel.text = string.Format("{0} {1}power", voteFor, orderString);
							}
							else if (decision is ActivateAbilityDecision)
							{
								if (htt != null && MultiplayerManager.IsInRoom && !MultiplayerManager.IsControllingHero(htt.HeroTurnTaker.Identifier))
								{
									this.ConfirmButtonLabel.text = "vote";
								}
								else
								{
									this.ConfirmButtonLabel.text = "confirm";
								}
							}

							// The confirm button background replaces the placeholder sprite once
							// something is picked.
							this.ConfirmButtonBackground.gameObject.SetActive(true);
							this.ConfirmAreaSprite.gameObject.SetActive(false);
							if (cardView.Card == null)
							{
								this.ShowConfirmSkip();
							}
							else
							{
								this.ShowConfirmFullCard(cardView.Card, filteredPowerChoices);
							}

							// The confirm area and the confirm button both get an answer component
							// carrying the chosen index and marked as a confirmation, so clicking
							// either acts on this pick.
							foreach (GameObject confirmObject in new GameObject[]
							{
								this.ConfirmArea,
								this.ConfirmButton.gameObject
							})
							{
								UIDecisionAnswer decisionAnswer = confirmObject.AddMissingComponent<UIDecisionAnswer>();
								decisionAnswer.DecisionPresentation = answer.DecisionPresentation;
								decisionAnswer.AnswerIndex = answer.AnswerIndex;
								decisionAnswer.AllowClick = true;
								decisionAnswer.SupportDoubleClick = false;
								decisionAnswer.IsConfirmation = true;
								UIButton button = confirmObject.GetComponent<UIButton>();
								if (button != null)
								{
									button.isEnabled = canSelect;
								}
							}

							// The damage preview is rebuilt for the picked card and restarts at
							// page 0.
							UpdateCalculationTable(cardView);

							if (UIGameView.Instance.IsTutorialMode)
							{
								StartCoroutine(UIGameView.Instance.HandleTutorialDecisionSelectionPopups(this._presentation));
							}
						}
						else
						{
							EffectsHelper.PlayErrorEffect();
							cardView.SetHighlighted(false);
							UIGameView.Instance.RemoveTutorialHintArrow();
						}
					}
				}
			}
		}

		/// <summary>
		/// Pages the damage preview. After a pick, the preview pages for the picked card. Before a
		/// pick, a target decision pages its original damage. Anything else goes back to page 0
		/// with no paging buttons.
		/// </summary>
		public void GoToDamagePreviewPage(int damagePage)
		{
			if (this.cardConfirmView != null)
			{
				UpdateCalculationTable(this.cardConfirmView, damagePage);
			}
			else if (_presentation.Decision is SelectTargetDecision selectTarget)
			{
				ShowOriginalDamage(selectTarget, damagePage);
			}
			else
			{
				CurrentDamagePreviewPage = 0;
				DamagePreviewPreviousButton.gameObject.SetActive(false);
				DamagePreviewNextButton.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Rebuilds the damage block for the chosen card on the given page. It first settles the
		/// source, target, amount, type, irreducibility and hit count, then asks the game
		/// controller for preview results and lists their modifiers. When details are missing, it
		/// falls back to the unmodified damage.
		/// </summary>
		private void UpdateCalculationTable(UICardView cardView, int damagePage = 0)
		{
			// Reset the damage previews to be the selected card, and to be the first page.
			CurrentDamagePreviewPage = 0;
			DamagePreviewPreviousButton.gameObject.SetActive(false);
			DamagePreviewNextButton.gameObject.SetActive(false);

			bool displayNextButton = false;
			bool displayPreviousButton = false;
			if (_presentation.Decision is SelectCardDecision selectCard)
			{
				DamageSource source = null;
				Card target = cardView.Card;
				Func<Card, int?> amount = (Card c) => null;
				DamageType? damageType = null;
				bool? isIrreducible = null;
				// A hit count is only known for a target decision's primary page, so follow-up
				// pages never show a multiplier.
				Func<Card, int?> numberOfTimes = null;

				if (selectCard is SelectTargetDecision selectTarget)
				{
					// A follow-up page is used when either the static list or the per-target list
					// has at least damagePage entries.
					if (damagePage > 0  && (
						(selectTarget.FollowUpDamageInformation != null && selectTarget.FollowUpDamageInformation.Count() >= damagePage) ||
						(selectTarget.DynamicFollowUpDamageInformation != null && selectTarget.DynamicFollowUpDamageInformation.Invoke(target) != null && selectTarget.DynamicFollowUpDamageInformation.Invoke(target).Count() >= damagePage)
						))
					{
						DealDamageAction action = null;
						// The per-target follow-up list takes priority over the static one, and
						// page n reads entry n-1.
						if (selectTarget.DynamicFollowUpDamageInformation != null && 
							selectTarget.DynamicFollowUpDamageInformation.Invoke(target) != null && 
							selectTarget.DynamicFollowUpDamageInformation.Invoke(target).Count() >= damagePage)
						{
							action = selectTarget.DynamicFollowUpDamageInformation.Invoke(target).ElementAt(damagePage - 1);
						}
						else if (selectTarget.FollowUpDamageInformation != null && selectTarget.FollowUpDamageInformation.Count() >= damagePage)
						{
							action = selectTarget.FollowUpDamageInformation.ElementAt(damagePage - 1);
						}

						if (action != null)
						{
							source = action.DamageSource;
							amount = action.DynamicAmount;
							damageType = action.DamageType;
							isIrreducible = action.IsIrreducible;
							if (action.UnknownDamageType)
							{
								damageType = null;
							}
						}
						else
						{
							Debug.LogWarning("FollowUpDamageInfo was provided, but the information is out of page bounds!");
						}

						displayPreviousButton = true;
					}
					else
					{
						if (selectTarget.DamageSource != null)
						{
							source = selectTarget.DamageSource;
						}
						else
						{
							// With no damage source, the picked card itself becomes the source,
							// and the target comes from the pending damage action when there is
							// one.
							source = new DamageSource(selectCard.GameController, cardView.Card);							
							if (selectCard.GameAction != null && selectCard.GameAction is DealDamageAction actionWithTarget)
							{
								// Override the target in case the preview is previewing a subsequent target.
								target = actionWithTarget.Target;
							}
						}            
						amount = selectTarget.DynamicAmount;
						damageType = selectTarget.DamageType;
						isIrreducible = selectTarget.IsIrreducible;
						numberOfTimes = selectTarget.DynamicNumberOfTimes;
					}

					// Next shows when either follow-up list has more entries than the current
					// page. For example, 1 follow-up shows next on page 0 but not on page 1.
					if (selectTarget.FollowUpDamageInformation != null && selectTarget.FollowUpDamageInformation.Count() > damagePage ||
					    (selectTarget.DynamicFollowUpDamageInformation != null && 
						 selectTarget.DynamicFollowUpDamageInformation.Invoke(target) != null && 
						 selectTarget.DynamicFollowUpDamageInformation.Invoke(target).Count() > damagePage))
					{
						displayNextButton = true;
					}
				}
				else if (selectCard.GameAction != null && selectCard.GameAction is DealDamageAction dealDamageAction)
				{
					source = dealDamageAction.DamageSource;
					if (source == null)
					{
						source = new DamageSource(selectCard.GameController, cardView.Card);
						target = dealDamageAction.Target;
					}                    
					// Uses the action's original amount and type, so the preview call applies the
					// modifiers itself. A missing source makes the picked card the source, aimed
					// at the action's target.
					amount = dealDamageAction.DynamicOriginalAmount;
					damageType = dealDamageAction.OriginalDamageType;
					isIrreducible = dealDamageAction.IsIrreducible;
					if (dealDamageAction.UnknownDamageType)
					{
						damageType = null;
					}
				}
				else if (selectCard.DealDamageInfo != null && selectCard.DealDamageInfo.Count() > damagePage)
				{
					DealDamageAction action = selectCard.DealDamageInfo.ElementAt(damagePage);
					if (action != null)
					{
						source = action.DamageSource;
						if (source == null)
						{
							source = new DamageSource(selectCard.GameController, cardView.Card);
							target = action.Target;
						}
						if (selectCard.SelectionType == SelectionType.SelectTargetNoDamage)
						{
							if (target != null)
							{
								target = selectCard.CardSource.Card;
							}
							else
							{
								target = action.Target;
							}
						}
						amount = action.DynamicOriginalAmount;
						damageType = action.OriginalDamageType;
						isIrreducible = action.IsIrreducible;
						if (action.UnknownDamageType)
						{
							damageType = null;
						}
					}

					if (damagePage > 0)
					{
						displayPreviousButton = true;
					}

					// If unselected target will deal damage, display the next button
					if (selectCard.DealDamageInfo.Count() - 1 > damagePage)
					{
						displayNextButton = true;
					}
				}

				if (displayNextButton)
				{
					DamagePreviewNextButton.gameObject.SetActive(true);
				}
				
				// The page number is stored only together with the previous button, so page 0
				// never needs storing.
				if (displayPreviousButton)
				{
					DamagePreviewPreviousButton.gameObject.SetActive(true);
					CurrentDamagePreviewPage = damagePage;
				}

				// Old entries are cleared before any path adds new ones.
				DamageModifierList.Clear();				
				if (target != null && source != null && amount != null && isIrreducible.HasValue)
				{
					IEnumerable<DamagePreviewResult> damagePreviewResults = null;
					try
					{
						// A thrown exception is logged and leaves the results null, which shows
						// the original damage with a placeholder note.
						damagePreviewResults = UIGameView.Instance.GameController.GetDamagePreviewResults(source, target, amount, damageType, isIrreducible.Value, selectCard.CardSource);
					}
					catch (Exception exception)
					{
						Debug.LogException(exception, this);
					}

					if (damagePreviewResults == null)
					{
						ShowOriginalDamage(amount, damageType, isIrreducible);
						DamageModifierList.AddDamagePreviewEntry("We're working on this one!");						
					}
					else if (damagePreviewResults.Count() == 0)
					{
						ShowOriginalDamage(amount, damageType, isIrreducible);
						DamageModifierList.AddDamagePreviewEntry("Could not calculate preview. No results.");
					}
					else if (damagePreviewResults.Count() == 1)
					{
						DamagePreviewResult damagePreviewResult = damagePreviewResults.First();
						if (damagePreviewResult.DealDamageAction == null)
						{
							Debug.LogWarning("Deal damage action is null!");
							ShowOriginalDamage(amount, damageType, isIrreducible);
							DamageModifierList.AddDamagePreviewEntry("Could not calculate preview.");
						}
						else
						{
							// The unmodified amount for this target is the baseline that decides
							// the increase, reduce or unchanged colours.
							int? originalAmount = amount(target);
							if (damagePreviewResult.DealDamageAction.IsIrreducible || isIrreducible.Value)
							{
								this.DamageAmountLabel.effectColor = GameConstants.DamageIrreducibleOutlineColor;
							}
							else
							{
								this.DamageAmountLabel.effectColor = GameConstants.DamageNormalOutlineColor;
							}
							
							if (damagePreviewResult.Amount.HasValue && originalAmount.HasValue)
							{
								int previewAmount = damagePreviewResult.Amount.Value;
								int originalTotal = originalAmount.Value;
								// With a hit count, both sides are multiplied before comparing.
								// Example: preview 2, original 3, 4 hits gives 8 against 12, so
								// the reduce colours show and the label reads 8.
								if (numberOfTimes != null && numberOfTimes(target).HasValue)
								{
									// Per-hit preview times the hit count gives the total,
									// compared against the original amount times the same count.
									previewAmount *= numberOfTimes(target).Value;
									originalTotal *= numberOfTimes(target).Value;
								}

								if (previewAmount > originalTotal)
								{
									DamageAmountLabel.gradientTop = GameConstants.DamageIncreaseTopColor;
									DamageAmountLabel.gradientBottom = GameConstants.DamageIncreaseBottomColor;
								}
								else if (previewAmount < originalTotal)
								{
									DamageAmountLabel.gradientTop = GameConstants.DamageReduceTopColor;
									DamageAmountLabel.gradientBottom = GameConstants.DamageReduceBottomColor;
								}
								else
								{
									DamageAmountLabel.gradientTop = GameConstants.DamageUnchangedTopColor;
									DamageAmountLabel.gradientBottom = GameConstants.DamageUnchangedBottomColor;
								}
								
								// Clamped only after the colour comparison, so a preview of -1
								// still shows the reduce colours but reads 0.
								if (previewAmount < 0)
								{
									previewAmount = 0;
								}
								
								DamageAmountLabel.text = previewAmount.ToString();
							}
							else
							{
								DamageAmountLabel.gradientTop = GameConstants.DamageUnchangedTopColor;
								DamageAmountLabel.gradientBottom = GameConstants.DamageUnchangedBottomColor;
								this.DamageAmountLabel.text = "?";
							}


							DamageType? previewDamageType = damagePreviewResult.DamageType;
							if (previewDamageType.HasValue)
							{
								DamageTypeSprite.spriteName = damagePreviewResult.DamageType.ToString();
							}
							else
							{
								DamageTypeSprite.spriteName = "Unknown";
							}

							foreach (GameAction orderedAction in damagePreviewResult.OrderedGameActions)
							{
								bool showEntry = true;
								// Actions dropped by a redirect are left out of the list unless
								// they are what caused the redirect. A dropped action that is
								// shown gets the disabled colours below.
								if (damagePreviewResult.IsActionRemovedAfterRedirect(orderedAction) && !damagePreviewResult.IsActionConditionForRedirect(orderedAction))
								{
									showEntry = false;
								}
								if (showEntry)
								{
									UIDamagePreviewEntry previewEntry = null;
									// When the order of effects changes the outcome, each action's
									// source card is listed with "OR" between them, and the loop
									// stops after the first pass.
									if (damagePreviewResult.DoesOrderAffectOutcome && damagePreviewResult.OrderedGameActions.Count() > 1)
									{
										for (int i = 0; i < damagePreviewResult.OrderedGameActions.Count(); i++)
										{
											previewEntry = this.DamageModifierList.AddDamagePreviewEntry(null);
											GameAction gameAction = damagePreviewResult.OrderedGameActions.ElementAt(i);
											if (gameAction.CardSource.Card != null)
											{
												previewEntry.ConfigureWithCard(gameAction.CardSource.Card, null);
											}
											else
											{
												previewEntry.ConfigureWithText("Missing card source!");
											}
											if (i < damagePreviewResult.OrderedGameActions.Count() - 1)
											{
												previewEntry = this.DamageModifierList.AddDamagePreviewEntry("OR");
												previewEntry.ConfigureWithText("OR", NGUIText.Alignment.Center);
											}
										}
										break;
									}
									previewEntry = this.DamageModifierList.AddDamagePreviewEntryForAction(orderedAction);
									if (previewEntry != null && damagePreviewResult.IsActionRemovedAfterRedirect(orderedAction))
									{
										previewEntry.CardTitleLabel.color = GameConstants.DamageDisabledTopColor;
										previewEntry.CardTitleLabel.gradientTop = GameConstants.DamageDisabledTopColor;
										previewEntry.CardTitleLabel.gradientBottom = GameConstants.DamageDisabledBottomColor;
										previewEntry.AmountLabel.color = GameConstants.DamageDisabledTopColor;
										previewEntry.AmountLabel.gradientTop = GameConstants.DamageDisabledTopColor;
										previewEntry.AmountLabel.gradientBottom = GameConstants.DamageDisabledBottomColor;
									}
								}

								// When the hit count is above 1, a multiplier entry with the
								// decision's source card follows each action's entry.
								if (numberOfTimes != null)
								{
									int? times = numberOfTimes(target);
									if (times.HasValue)
									{
										int value = numberOfTimes(target).Value;
										if (value > 1)
										{
											UIDamagePreviewEntry multiplierEntry = this.DamageModifierList.AddDamagePreviewEntry(null);
											multiplierEntry.ConfigureWithMultiplier(this._presentation.Decision.CardSource.Card, value);
										}
									}
								}
							}
						}
					}
					else if (amount != null && isIrreducible.HasValue)
					{
						ShowOriginalDamage(amount, damageType, isIrreducible);
						DamageModifierList.AddDamagePreviewEntry("Multiple Damage Possibilities");
					}

					DamageModifierList.RepositionNextFrame();

				}
				else if (amount != null && amount != null && isIrreducible.HasValue)
				{
					if (selectCard is SelectTargetDecision targetDecision)
					{
						ShowOriginalDamage(targetDecision);
					}
					else
					{
						ShowOriginalDamage(amount, damageType, isIrreducible);
					}
				}
			}
		}
		
		/// <summary>
		/// Swaps the confirm area from a card to the skip text.
		/// </summary>
		private void ShowConfirmSkip()
		{
			if (this.cardConfirmView != null)
			{
				UICardViewFactory.DestroyCardView(this.cardConfirmView);
			}
			this.SkipConfirmContainer.gameObject.SetActive(true);
			this.SkipConfirmLabel.text = this._presentation.SkipText;
		}

		/// <summary>
		/// Replaces the confirm card with a full card for the pick, adding any extra powers passed
		/// in to its body. Its collider is turned off so the preview card doesn't take pointer
		/// input, and the skip text is hidden.
		/// </summary>
		private void ShowConfirmFullCard(Card card, IEnumerable<Power> additionalPowers)
		{
			if (this.cardConfirmView != null)
			{
				UICardViewFactory.DestroyCardView(this.cardConfirmView);
			}
			UICardViewFactory.CardType cardType = UICardViewFactory.CardType.FullCard;
			GameObject cardObject = UICardViewFactory.CreateCard(card, cardType, this.ConfirmPanel.gameObject, true, true, false, false, false, null, null, true, false, true, true, null, null);
			this.cardConfirmView = cardObject.GetComponent<UICardView>();
			if (this.cardConfirmView.resizeWidget != null)
			{
				UICardViewFactory.UpdateCardBodyArea(this.cardConfirmView, true, null, additionalPowers, true);
				UIWidget resizeWidget = this.cardConfirmView.resizeWidget;
				this.ScaleFullCard(this.cardConfirmView);
				resizeWidget.GetComponent<Collider>().enabled = false;
			}
			else
			{
				this.cardConfirmView.GetComponent<Collider>().enabled = false;
			}
			this.SkipConfirmContainer.gameObject.SetActive(false);
		}

		/// <summary>
		/// Returns the window to its empty state. Coroutines are stopped so AddChoices or
		/// AddRemainingChoices can't keep adding views to the emptied location, and the confirm
		/// card, damage block, show-all button and tutorial arrow are removed.
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			base.StopAllCoroutines();
			this.decisionCardLocation.RemoveAllCardViews();
			this.decisionObjects.Clear();
			if (this.cardConfirmView != null)
			{
				UICardViewFactory.DestroyCardView(this.cardConfirmView);
				this.cardConfirmView = null;
			}
			this.ConfirmButtonBackground.gameObject.SetActive(false);
			this.SkipConfirmContainer.gameObject.SetActive(false);
			this.ConfirmAreaSprite.gameObject.SetActive(true);
			this.DamageModifierList.Clear();
			this.DamageContainer.SetActive(false);
			this.ShowAllTargetsButton.gameObject.SetActive(false);
			if (UIGameView.Instance.IsTutorialMode)
			{
				UIGameView.Instance.RemoveTutorialHintArrow();
			}
			this.scrollView.ResetPosition();
		}

		/// <summary>
		/// Adds the held-back cards and hides the button. StartCoroutine runs AddRemainingChoices
		/// up to its first yield at once, so its loop already holds the list before hiddenCards is
		/// nulled here. A second call then finds nothing to add.
		/// </summary>
		public void ShowAllTargets()
		{
			if (_presentation.Decision is SelectCardDecision && hiddenCards != null)
			{
				StartCoroutine(AddRemainingChoices());
				ShowAllTargetsButton.gameObject.SetActive(false);
				hiddenCards = null;
			}
		}

		/// <summary>
		/// Adds one held-back card per frame at its first CardChoices index, repositioning the row
		/// after each one.
		/// </summary>
		private IEnumerator AddRemainingChoices()
		{
			foreach (Card card in hiddenCards)
			{
				AddCardView(card, this._presentation, this._presentation.CardChoices.IndexOf(card));
				decisionCardLocation.RepositionContainer();
				yield return null;
			}
			UpdateKeyboardShortcuts(this.decisionCardLocation.GetOrderedCardViews());
			yield break;
		}

		private void UpdateKeyboardShortcuts(IEnumerable<UICardView> orderedViews)
		{
		}

		/// <summary>
		/// Refreshes texts that can change while the decision is open: auto-decide, skip and title.
		/// It does nothing when no presentation is set.
		/// </summary>
		public override void UpdatePresentationText()
		{
			if (this._presentation != null)
			{
				this._presentation.UpdatePresentationText();
				this.AutoDecideLabel.text = this._presentation.AutoDecideText;
				this.SkipConfirmLabel.text = this._presentation.SkipText;
				this.UpdateTitleLabel(this._presentation);
			}
		}
	}
}
