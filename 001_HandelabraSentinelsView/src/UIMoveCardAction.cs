using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Holoville.HOTween;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
	/// <summary>
	/// View-side reaction to a MoveCardAction; hook order matters because the card's origin is only
	/// readable before the engine applies the move.
	/// </summary>
	public class UIMoveCardAction : UIGameAction
	{
		/// <summary>
		/// Captured before the move is applied and cleared once the move has been animated, so it
		/// never carries over to the next move.
		/// </summary>
		[NonSerialized]
		private Location _originLocation = null;

		/// <summary>
		/// Closed-hand state from before the move; a flip animation runs only when this differs
		/// from the state after the move.
		/// </summary>
		[NonSerialized]
		private bool _wasClosedHandView = false;

		public override bool ImplementsWillApplyActionChanges => true;

		public override IEnumerator WillApplyActionChanges()
		{
			// Must run before changes are applied: afterwards CardToMove.Location already points
			// at the destination.
			MoveCardAction action = gameAction as MoveCardAction;
			_originLocation = action.CardToMove.Location;
			yield return null;
		}

		public override bool ImplementsWillPerformAction => true;

		public override IEnumerator WillPerformAction()
		{
			MoveCardAction action = gameAction as MoveCardAction;
			Card card = action.CardToMove;
			// Sampled before the move so FlipCardViewIfNecessary can compare old and new
			// visibility.
			_wasClosedHandView = MultiplayerManager.IsClosedHandView(card);

			yield return null;
		}

		public override bool ImplementsDidApplyActionChanges => true;

		public override IEnumerator DidApplyActionChanges()
		{
			MoveCardAction action = gameAction as MoveCardAction;

			// only proceed if the card was actually moved
			if (action.WasCardMoved)
			{
				Card card = action.CardToMove;

				// remove the card from the existing view... if it exists
				UICardView view = UIGameView.Instance.FindCardViewForCard(action.CardToMove);
				// A card may have no view yet (for example, coming from a hidden deck), so removal
				// is skipped rather than failing.
				if (view != null && view.Location != null)
				{
					view.Location.RemoveCardViewForCard(action.CardToMove);

					// run a full refresh of the layout as if the card is still there, we might run into positioning problems later
					yield return StartCoroutine(view.Location.RefreshLayout());
				}

				// find card location
				UICardLocation location = UIGameView.Instance.FindCardLocation(action.Destination);

				// Keeps the card from flipping twice, since the next-to-card branch flips early.
				bool flippedIfNeeded = false;

				if (location != null)
				{
					// if this is supposed to go next to a card, behave differently
					if (action.Destination.IsNextToCard)
					{
						// for cards adjacent to other cards, we flip before showing to prevent weirdness
						FlipCardViewIfNecessary(card);
						// Set even when no flip was needed; FlipCardViewIfNecessary already
						// returned without starting one.
						flippedIfNeeded = true;

						// add a new card view and return the component
						UICardView newCard = location.AddCardViewForCard(
							action.CardToMove,
							UICardLocation.DepthLocation.BOTTOM
						);

						// find the parent of the new card
						UICardView newCardParent = UIGameView.Instance.FindCardViewForCard(action.Destination.OwnerCard);

						// apply the new card's rotation
						newCard.ApplyRotation();

						// mark the cards as dirty
						newCard.MarkAsChanged();
						// newCardParent is not null-checked; this assumes the owner card has a
						// view whenever the destination location does.
						newCardParent.MarkAsChanged();

						// refresh the layout for the new card's location
						yield return StartCoroutine(newCard.Location.RefreshLayout());

						// pause briefly for a cool card effect (is this too slow?)
						yield return new WaitForSeconds(0.25f);

						// re-layout the parent card (we might need to inch the stack over or something)
						yield return StartCoroutine(newCardParent.Location.RefreshLayout());
					}
					else
					{
						// add a new card view
						location.AddCardViewForCard(
							action.CardToMove,
							UICardLocation.DepthLocation.BOTTOM
						);

						// new view is offset from starting position
						// this is enough to run a full refresh of this location
						yield return StartCoroutine(location.RefreshLayout());
					}
				}
				else
				{
					// With no location view, nothing is added or laid out, but the flip,
					// under/below updates and prompts below still run.
					Debug.LogWarning("Could not find card location for location " + action.Destination.OwnerName + "/"
									 + action.Destination.Name);

					// here: if we didn't flip the card, but it inherently should move by itself, we need to show a prompt
					//       instead of moving it with its parent, like with Skeleton Crew
					if (action.Destination.IsNextToCard)
					{
						string message = String.Format("{0} moves next to {1}.",
							action.CardToMove.Title,
							action.Destination.OwnerCard.Title);

						yield return StartCoroutine(UIGameView.Instance.ShowPromptForDuration(
							message,
							GameConstants.PromptDuration
						));
					}
				}

				// flip the card at the end if necessary
				if (!flippedIfNeeded)
				{
					// For ordinary destinations the flip starts after layout, so the card flips in
					// its new slot.
					FlipCardViewIfNecessary(card);
				}

				// update the card slipping under if necessary
				if (action.Destination.IsUnderCard)
				{
					// find the card
					UICardView parentView = UIGameView.Instance.FindCardViewForCard(action.Destination.OwnerCard);
					if (parentView != null)
					{
						// Destination takes priority: when the card moves from under one card to
						// under another, only the destination parent is refreshed here.
						parentView.UpdateCardsUnderAndRepositionContainer();
					}
				}
				else if (_originLocation != null && _originLocation.IsUnderCard)
				{
					// find the card
					UICardView originView = UIGameView.Instance.FindCardViewForCard(_originLocation.OwnerCard);
					if (originView != null)
					{
						originView.UpdateCardsUnderAndRepositionContainer();
					}
				}

				// stupid special case for bloodsworn colosseum
				bool updateBloodsworn = card.IsTitle;
				if (action.Destination.IsBelowCard)
				{
					updateBloodsworn = true;

					// update the title icons
					UICardView ownerCardView = UIGameView.Instance.FindCardViewForCard(action.Destination.OwnerCard);
					if (ownerCardView != null && ownerCardView.TitleIconSprites != null)
					{
						UICardViewFactory.UpdateTitleIcons(ownerCardView.Card, ownerCardView.TitleIconSprites);
					}

					yield return StartCoroutine(UIGameView.Instance.ShowPromptForDuration(
					"[i]" + action.Destination.OwnerCard.Title + "[/i] gains the title: "
					+ action.CardToMove.Definition.FooterTitle + "!",
					GameConstants.PromptDuration));
				}
				else if(_originLocation != null && _originLocation.IsBelowCard)
				{
					updateBloodsworn = true;

					// update the title icons
					UICardView originOwnerCardView = UIGameView.Instance.FindCardViewForCard(_originLocation.OwnerCard);
					if (originOwnerCardView != null && originOwnerCardView.TitleIconSprites != null)
					{
						UICardViewFactory.UpdateTitleIcons(originOwnerCardView.Card, originOwnerCardView.TitleIconSprites);
					}
				}

				if (updateBloodsworn)
				{
					// Assumes at least one villain turn taker; First() throws on an empty
					// sequence.
					Card colosseum = action.GameController.Game.VillainTurnTakers.First().GetCardByIdentifier("BloodswornColosseum");
					UICardView cardView = UIGameView.Instance.FindCardViewForCard(colosseum);
					// If the colosseum is not in this game its view will not be found, and nothing
					// is updated.
					if (cardView != null && cardView.TitleIconSprites != null)
					{
						UICardViewFactory.UpdateTitleIcons(cardView.Card, cardView.TitleIconSprites);
					}
				}

				if (action.Destination.IsOutOfGame)
				{
					string characterID = action.CardToMove.Owner.Identifier;
					// Owners without a character panel are skipped.
					if (UIGameView.Instance.characterPanels.ContainsKey(characterID))
					{
						UICharacterPanel panel = UIGameView.Instance.characterPanels[characterID];
						panel.HideCutoutsForCard(action.CardToMove, false);
					}
				}

				// if the destination is a trash and the origin is a deck, this was probably a discard effect so play the sound effect
				if (_originLocation != null && _originLocation.IsDeck && action.Destination.IsTrash)
				{
					// Reuses the discard sound from a UIDiscardCardAction component that must sit
					// on the same GameObject; GetComponent returns null otherwise.
					GetComponent<UIDiscardCardAction>().PlaySoundEffect();
				}

				// check for face down nonperson cards and santa to do an animation
				if (action.Destination != null
				    && action.Destination.IsInPlay
				    && action.CardToMove != null
				    && action.CardToMove.IsFaceDownNonCharacter
				    && action.CardSource != null
				    && action.CardSource.Card != null
				    && action.CardSource.Card.Definition.PromoIdentifier == "SantaGuiseCharacter")
				{
					EffectsHelper.PlayEffect("SantaGuiseGiveGift", "Guise", true);
					// Waits here, so the following notifications do not overlap the gift
					// animation.
					yield return StartCoroutine(PerformGiftCardAnimation(action.CardToMove));
				}

				// set the origin location to NULL at the end
				_originLocation = null;

				// Remote players get a prompt describing a move made by another player's hero
				// decision.
				if (MultiplayerManager.IsInRoom)
				{

					// Show message about what moved to the non controling hero
					if (gameAction.DecisionSources != null && gameAction.DecisionSources.Count() > 0)
					{
						Debug.Log("DecisionSources: " + gameAction.DecisionSources);
						// The most recent hero-made card decision is used as the actor; decisions
						// without a hero controller are ignored.
						IDecision lastDecision = gameAction.DecisionSources.Where(d => (d is SelectCardDecision || d is YesNoCardDecision || d is MoveCardDecision) && d.HeroTurnTakerController != null).LastOrDefault();
						string output = null;
						if (lastDecision != null)
						{
							HeroTurnTaker htt = lastDecision.HeroTurnTakerController.HeroTurnTaker;
							string heroID = htt.Identifier;
							// Example: if the hero moves a card into another hero's deck, the text
							// reads "<hero> moves X ... <other>'s deck".
							string heroPronoun = htt == action.Destination.OwnerTurnTaker ? "their" : action.Destination.OwnerTurnTaker.Name + "'s";
							Debug.Log("HeroID: " + heroID);
							if (MultiplayerManager.ShouldShowMessageToNonControllingHeroes(htt))
							{
								// Revealed and trash origins build a prefix, and the destination
								// then completes the sentence; other destinations give no message.
								if (action.Origin.IsRevealed || action.Origin.IsTrash)
								{
									string originAndTitle = null;

									if (action.Origin.IsRevealed)
									{
										originAndTitle = string.Format("{0} moves revealed card {1}",
											htt.Name,
											action.CardToMove.Title);
									}
									else if (action.Origin.IsTrash)
									{
										originAndTitle = string.Format("{0} moves {1} from {2} trash",
											htt.Name,
											action.CardToMove.Title,
											heroPronoun);
									}

									if (originAndTitle != null)
									{
										if (action.Destination.IsHand)
										{
											output = string.Format("{0} into {1} hand.", originAndTitle, heroPronoun);
										}
										else if (action.Destination.IsTrash)
										{
											output = string.Format("{0} into {1} trash.", originAndTitle, heroPronoun);
										}
										else if (action.Destination.IsDeck)
										{
											if (!action.ToBottom)
											{
												output = string.Format("{0} on top of {1} deck.", originAndTitle, heroPronoun);
											}
											else
											{
												output = string.Format("{0} on the bottom of {1} deck.", originAndTitle, heroPronoun);
											}
										}
										else if (action.Destination.IsNextToCard)
										{
											output = string.Format("{0} next to {1}.", originAndTitle, action.Destination.OwnerCard.Title);
										}
									}
								}
								else
								{
									// Discards are reported without naming the trash owner.
									if ((action.Origin.IsHand || action.Origin.IsDeck) && action.Destination.IsTrash)
									{
										// this IsHand check is actually overkill, but it doesn't hurt to include it
										output = string.Format("{0} discards {1}.", htt.Name, action.CardToMove.Title);
									}
									else if (action.Destination.IsNextToCard && action.Destination.OwnerCard != null)
									{
										output = string.Format("{0} moves {1} next to {2}.",
											htt.Name,
											action.CardToMove.Title,
											action.Destination.OwnerCard.Title);
									}
									else if (action.Destination.IsUnderCard && action.Destination.OwnerCard != null)
									{
										output = string.Format("{0} moves {1} under {2}.",
											htt.Name,
											action.CardToMove.Title,
											action.Destination.OwnerCard.Title);
									}
									else if (action.Origin.IsHand && action.Destination.IsPlayArea && action.Origin.OwnerTurnTaker != action.Destination.OwnerTurnTaker)
									{
										output = string.Format("{0} moves {1} from their hand to {2}.",
											htt.Name,
											action.CardToMove.Title,
											action.Destination.GetFriendlyName());
									}
								}
							}
							else
							{
								Debug.Log("This player is controlling the hero, no need to show message.");
							}
						}
						else
						{
							Debug.Log("Decision sources were null or of an unsupported type.");
						}
						// When no branch matched, output stays null and only a warning is logged.
						if (output != null)
						{
							UIGameView.Instance.ShowRelatedCard(action.CardToMove);
							yield return StartCoroutine(UIGameView.Instance.ShowPromptForDuration(output, GameConstants.PromptDuration));
							UIGameView.Instance.ClearRelatedCard();
						}
						else
						{
							Debug.LogWarning("No output defined for this MoveCardAction.");
						}
					}
					else
					{
						Debug.Log("No decision sources attached.");
					}
				}
			}
		}

		public override bool ImplementsDidPerformAction => true;
		/// <summary>
		/// A move can change keywords on any card, so every view is refreshed, not just the moved
		/// one.
		/// </summary>
		public override IEnumerator DidPerformAction()
		{
			var views = UIGameView.Instance.FindAllCardViews();
			foreach (var view in views)
			{
				UICardViewFactory.UpdateKeywordsForCardView(view);
			}

			yield return null;
		}

		// helper for flipping view
		private bool FlipCardViewIfNecessary(Card card)
		{
			// check for hand revealing
			bool isClosedHandView = MultiplayerManager.IsClosedHandView(card);
			// A flip is needed only when visibility to this player changed, for example a card
			// moving out of a closed hand into play.
			if (_wasClosedHandView != isClosedHandView)
			{
				// init a flip coroutine and return true for convenience
				StartCoroutine(PerformFlipAnimation(card, null));
				return true;
			}

			// return false for convenience
			return false;
		}

		// UI animation helper for santa
		private IEnumerator PerformGiftCardAnimation(Card cardToShow)
		{
			// create the parent container
			GameObject fullCardParent = UIGameView.Instance.TemporaryFullCardPanel.gameObject;

			// create a new object and adopt it
			GameObject fullCardObject = UICardViewFactory.CreateCard(cardToShow, UICardViewFactory.CardType.FullCard, fullCardParent);
			// Added on top so the full card draws above the table.
			UIDepthManagedDragDropContainer container = fullCardParent.GetComponent<UIDepthManagedDragDropContainer>();
			container.AddDepthManagedItemToTop(fullCardObject);

			// get views
			UICardView bigCard = fullCardObject.GetComponent<UICardView>();
			bigCard.ShowFrontSide(false);

			// apply preferred positioning
			PositionCardView(bigCard);

			// this is some magic number that gets the pixel size...whatever the hell that means
			float adjustment = UIRoot.GetPixelSizeAdjustment(bigCard.resizeWidget.gameObject);

			// get the card height multiplied by its scale
			float actualHeight = bigCard.resizeWidget.height * bigCard.transform.localScale.y;

			// multiply by our screen adjustment
			float screenHeight = ((float)Screen.height) * adjustment;

			// track the target and current position
			Vector3 targetLocation = bigCard.transform.localPosition;
			Vector3 startLocation = bigCard.transform.localPosition;

			// disable anchors to allow us to fling the cards off to infinity
			bigCard.resizeWidget.updateAnchors = UIRect.AnchorUpdate.OnEnable;

			// calculate the vertical off-screen positions
			float topEdge = screenHeight / 2f;
			// Start just above the top edge: half the screen, plus 1% margin, plus 1/1.8 of the
			// card height, so the card begins fully hidden. Example: a 1000-unit screen and a
			// 360-unit card give y = 500 + 10 + 200 = 710.
			startLocation.y = topEdge + (screenHeight * .01f) + (actualHeight / 1.8f);
			float bottomEdge = -screenHeight / 2f;
			targetLocation.y = bottomEdge - (screenHeight * .01f) - (actualHeight / 1.8f);

			// work out a z/x position offset
			startLocation.z = -100f;
			targetLocation.z = startLocation.z;
			// The same random x is used for start and target, so the card falls straight down.
			startLocation.x = UnityEngine.Random.Range(-200f, 200f);
			targetLocation.x = startLocation.x;

			// move the view to the start position
			bigCard.transform.localPosition = startLocation;

			// work out a random rotation
			Quaternion rotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(-20f, 20f));

			// run the tween coroutines and wait for completion of the movement tween
			HOTween.To(bigCard.transform, GameConstants.CardGiftDuration, new TweenParms().Prop("localRotation", rotation));
			// The rotation tween is not awaited; both tweens share the same duration, so they
			// finish together.
			Tweener t = HOTween.To(bigCard.transform, GameConstants.CardGiftDuration, new TweenParms().Prop("localPosition", targetLocation));
			yield return StartCoroutine(t.WaitForCompletion());

			// block until the panel is no longer open
			while (UIGameView.Instance.IsForegroundElementPresent(this))
			{
				yield return null;
			}

			// destroy the card view
			UICardViewFactory.DestroyCardView(bigCard);
		}
	}
}
