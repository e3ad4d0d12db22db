/*
 * Presents engine decisions to the local player and waits for them to be answered. MakeDecision is
 * the entry point: it wraps a decision in a UIDecisionPresentation and, for a SelectCardsDecision,
 * drives it through nested MakeDecision calls. Otherwise it chooses a dialog or a "natural"
 * on-table presentation in which the choosable cards are highlighted. ShowDecisionDialog and
 * ShowNaturalDecision poll once per frame, applying remote multiplayer answers, until the decision
 * completes, and then remove their highlights and dialogs. State shared across calls includes
 * _decisionLists (open decision lists), _temporarilyHiddenDecisionDialogs (dialogs hidden by the
 * player) and _currentDecisionPresentation.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using ExitGames.Client.Photon.LoadBalancing;

namespace Handelabra.Sentinels.View
{
	public partial class UIGameView : MonoBehaviour
	{
		/// <summary>
		/// Handles each view in one of three ways: it skips closed-hand views, highlights
		/// selectable ones and attaches a UIDecisionAnswer to them, or dims the rest. A second pass
		/// then dims every card in the touched locations that is not in views. views is enumerated
		/// several times, so it should be a stable collection such as a list.
		/// </summary>
		public void HighlightAndAddDecisionToCards(IEnumerable<UICardView> views, UIDecisionPresentation presentation)
		{
			// Counts positions in views, not selectable cards, so it advances even for skipped or
			// dimmed views. If the first view is a closed hand view, the second view still gets
			// index 1.
			int answerIndex = 0;
			foreach (UICardView view in views)
			{
                if (!MultiplayerManager.IsClosedHandView(view.Card))
                {
                    bool canSelect = CanSelectCardForDecisionPresentation(view.Card, presentation);
                    if (canSelect)
                    {
                        view.SetHighlighted(true);
                        view.SetDimmed(false);

                        UIDecisionAnswer answer = view.GetComponent<UIDecisionAnswer>();

                        // True when the view already carried a UIDecisionAnswer. The OnSelected
                        // handler further down is attached only when this is false, so a reused
                        // component does not get a second handler.
                        bool newAnswer = answer != null;
                        if (answer == null)
                        {
                            answer = view.gameObject.AddComponent<UIDecisionAnswer>();
                        }
                        answer.DecisionPresentation = presentation;
                        answer.AnswerIndex = answerIndex;
                        answer.VoteMarker = view.VoteMarker;
                        // A player who may decide alone gets only the interaction named by
                        // presentation.Interaction. Otherwise clicking is the only interaction
                        // enabled, whatever Interaction says.
                        if (presentation.AllowedToMakeDecisionUnilaterally)
                        {
                            answer.AllowClick = presentation.Interaction == DecisionPresentationInteraction.SingleTapCard;
                            answer.AllowDragDrop = presentation.Interaction == DecisionPresentationInteraction.DragDrop;
                            answer.AllowSelect = presentation.Interaction == DecisionPresentationInteraction.SelectAndConfirm;
                        }
                        else
                        {
                            answer.AllowClick = true;
                            answer.AllowDragDrop = false;
                            answer.AllowSelect = false;
                        }

                        if (Instance.IsTutorialMode)
                        {
                            // help points the player in the right direction
                            ShowTutorialHintArrow(view.gameObject, presentation);

                            // double clicks are the only primitive we can't solve with the arrow
                            if (presentation.EnforceTutorialInteraction && presentation.TutorialInteractionHint == TutorialInteractionHint.DoubleClick)
                            {
                                // Turning off every interaction here leaves the double-click as
                                // the only way left to answer this card.
                                Debug.Log("Double click enforced!", answer);
                                answer.AllowDragDrop = false;
                                answer.AllowClick = false;
                                answer.AllowSelect = false;
                            }
                        }

                        // For power and ability decisions, selecting the card opens
                        // powerConfirmDialog to pick the specific power or ability rather than
                        // answering at once. In the tutorial, the selection popups are started as
                        // well, without waiting for them.
                        if (presentation.Decision is UsePowerDecision || presentation.Decision is ActivateAbilityDecision)
                        {
                            if (!newAnswer)
                            {
                                answer.OnSelected += (selectedAnswer) =>
                                {
                                    powerConfirmDialog.ShowPowersOrAbilities(selectedAnswer);
                                    
                                    // show any 'additional help' popups
                                    if (Instance.IsTutorialMode)
                                    {
                                        StartCoroutine(Instance.HandleTutorialDecisionSelectionPopups(selectedAnswer.DecisionPresentation));
                                    }
                                };
                            }
                        }
                    }
                    else
                    {
                        view.SetDimmed(true);
                    }
                }
				answerIndex++;
			}

			// Views with a null Location fall through here and are skipped by the null check
			// below. Distinct means each location is scanned once even when several views share
			// it.
			IEnumerable<UICardLocation> locations = from v in views select v.Location;
			IEnumerable<UICardLocation> distinctLocations = locations.Distinct();
			foreach (UICardLocation location in distinctLocations)
			{
				if (location != null)
				{
					// Except compares against the full views sequence, so views that were dimmed
					// as unselectable are also left out here. They stay dimmed from the first
					// pass.
					IEnumerable<UICardView> dimmedViews = location.GetOrderedCardViews().Except(views);

					foreach (UICardView dimmedView in dimmedViews)
					{
						dimmedView.SetDimmed(true);
					}
				}
			}
		}

		/// <summary>
		/// Accepts a null sequence and null or destroyed views. After clearing the given views, it
		/// also resets highlight and dim on every card view it can find, and drops the tutorial
		/// arrow. This catches cards that were highlighted outside the given list.
		/// </summary>
		private void UnHighlightAndRemoveDecisionFromCards(IEnumerable<UICardView> views)
		{
			if (views != null)
			{
				foreach (UICardView view in views)
				{
					if (view != null && view.gameObject != null)
					{
						view.SetHighlighted(false);
						view.SetDimmed(false);

						UIDecisionAnswer answer = view.gameObject.GetComponent<UIDecisionAnswer>();
						if (answer != null)
						{
							if (answer.VoteMarker != null)
							{
								answer.VoteMarker.gameObject.SetActive(false);
							}

							// Removing the component means the next HighlightAndAddDecisionToCards
							// on this view adds a fresh UIDecisionAnswer instead of reusing one
							// bound to the old presentation.
							Destroy(answer);
						}
					}
				}
			}

			// any leftover lingering highlighted objects
			IEnumerable<UICardView> allViews = FindAllCardViews();
			foreach (UICardView view in allViews)
			{
				view.SetHighlighted(false);
				view.SetDimmed(false);
			}

            // leftover tutorial arrows
            if (Instance.IsTutorialMode && ActiveArrow != null)
            {
                Destroy(ActiveArrow);
                ActiveArrow = null;
            }
		}

		public void HidePowerConfirmDialog()
		{
			// Clears the dialog's content before deactivating it, so the next
			// ShowPowersOrAbilities starts empty.
			powerConfirmDialog.Clear();
			powerConfirmDialog.gameObject.SetActive(false);
		}

		/// <summary>
		/// Creates a new decision list under the UI camera and pushes it onto _decisionLists. Its
		/// panel depth is raised by the stack size after the push, so the first list gets prefab
		/// depth + 1 and a second open list gets + 2, drawing above the first.
		/// </summary>
		private UIDecisionList AddDecisionList()
		{
			Transform list = Instantiate(DecisionListPrefab);
			list.parent = UICamera.transform;
			list.transform.localPosition = Vector3.zero;
			list.transform.localScale = Vector3.one;
			list.gameObject.SetActive(true);
			// Lets NGUI widgets in the instantiated list register with their new parent after the
			// reparenting above.
			NGUITools.MarkParentAsChanged(list.gameObject);

			UIDecisionList decisionList = list.GetComponent<UIDecisionList>();
			_decisionLists.Push(decisionList);

			UIPanel panel = list.GetComponent<UIPanel>();
			panel.depth += _decisionLists.Count;

			return decisionList;
		}

		/// <summary>
		/// Always opens a new list on top of the stack. The sound is suppressed only when the very
		/// same presentations sequence object is shown again; an equal but separate sequence still
		/// plays it.
		/// </summary>
		private void ShowDecisionChooserList(IEnumerable<UIDecisionPresentation> presentations)
		{
			UIDecisionList decisionList = AddDecisionList();
			bool playSound = true;
			if (_mostRecentDecisionChooserList != null && _mostRecentDecisionChooserList == presentations)
			{
				playSound = false;
			}
			_mostRecentDecisionChooserList = presentations;
			decisionList.ShowDecisions(presentations, playSound);
		}

        /// <summary>
        /// Closes only the most recently added list and does nothing when none are open. The list
        /// is also removed from the temporarily-hidden stack if it is on top there, so the
        /// "meanwhile" button does not point at a destroyed dialog.
        /// </summary>
        public void HideTopDecisionList()
        {
			if (_decisionLists.Count > 0)
			{
				UIDecisionList decisionList = _decisionLists.Pop();

				TweenAlpha.Begin(decisionList.gameObject, GameConstants.DialogDisappearDuration, 0f, 0f);

				decisionList.Clear();

				CleanupTemporaryDialogState(decisionList.gameObject);
				
				decisionList.gameObject.SetActive(false);

				Destroy(decisionList.gameObject);
			}
        }

		/// <summary>
		/// Shows the dialog, runs any tutorial popups, then polls once per frame. On each frame it
		/// applies remote answers for the whole group and stops once the decision is completed or
		/// remotely answered. After that it waits for the dialog's own answered animation and hides
		/// it.
		/// </summary>
		private IEnumerator ShowDecisionDialog(UIDecisionPresentation presentation, IEnumerable<IDecision> decisionGroup, UIDecisionDialog dialog)
		{
			dialog.ShowDecision(presentation);
			TweenAlpha.Begin(dialog.gameObject, GameConstants.DialogAppearDuration, 1f, 0f);
			_allowViewingOtherTurnTakers = true;

			if (Instance.IsTutorialMode)
			{
				yield return StartCoroutine(Instance.HandleTutorialDecisionPopups(presentation));
			}

            // Remembers which multiplayer player controls the deciding hero. It stays null for
            // decisions without a hero controller, and then the re-show check in the loop never
            // fires.
            Player player = null;
            if (presentation.Decision.HeroTurnTakerController != null)
            {
            	player = MultiplayerManager.PlayerControllingHero(presentation.Decision.HeroTurnTakerController.TurnTaker.Identifier);
        	}

			// Wait until dialog is answered
			while (true)
			{
				global::DebugLogger.LogInfrequent("Waiting for decision dialog to complete: " + presentation.Decision.ToStringForMultiplayerDebugging());
            	ApplyRemoteAnswersToDecisions(decisionGroup);

				if (presentation.Decision.Completed || HasDecisionBeenRemotelyAnswered(presentation.Decision))
				{
					break;
				}

                Player newPlayer = null;
                if (presentation.Decision.HeroTurnTakerController != null)
                {
                	newPlayer = MultiplayerManager.PlayerControllingHero(presentation.Decision.HeroTurnTakerController.TurnTaker.Identifier);
                }
                // When control of the hero passes to a different player mid-decision, the dialog
                // is shown again so its contents match the new controller. A controller that
                // becomes null is ignored.
                if (newPlayer != null && newPlayer != player)
                {
                	player = newPlayer;
                	dialog.ShowDecision(presentation);
                }

				yield return null;
			}

			yield return StartCoroutine(dialog.DecisionAnswered());

			HideDecisionDialog(dialog);
		}

		private void HideDecisionDialog(UIDecisionDialog dialog)
		{
			// Decision lists are created per decision and are destroyed by popping the top of
			// _decisionLists, so this assumes the given list is the top one. Other dialogs are
			// shared scene objects, so they are only faded, cleared and deactivated, and can be
			// reused.
			if (dialog is UIDecisionList)
			{
				HideTopDecisionList();
			}
			else
			{
				TweenAlpha.Begin(dialog.gameObject, GameConstants.DialogDisappearDuration, 0f, 0f);
				dialog.Clear();
				CleanupTemporaryDialogState(dialog.gameObject);
				dialog.gameObject.SetActive(false);
			}
		}

		public bool AllowTemporaryDecisionHiding()
		{
			// Outside the tutorial, hiding is always allowed. In the tutorial it is allowed only
			// once _tutorialAllowTemporaryHideButton is set.
			return !IsTutorialMode || _tutorialAllowTemporaryHideButton;
		}

		/// <summary>
		/// Hidden dialogs form a stack, so ShowTemporarilyHiddenDecisionDialog brings them back
		/// newest first. The show button stays visible while any remain hidden.
		/// </summary>
		public void TemporarilyHideDecisionDialog(GameObject decisionDialog)
		{
			MultiplayerManager.ClearAfk();
			decisionDialog.SetActive(false);
			_temporarilyHiddenDecisionDialogs.Push(decisionDialog);

			ShowHiddenDecisionDialogButton.gameObject.SetActive(true);

			if (IsTutorialMode)
			{
				StartCoroutine(Instance.HandleTutorialSpecialActionEvent(TutorialSpecialAction.MeanwhileUsed));
			}
		}

		public void ShowTemporarilyHiddenDecisionDialog()
		{
			MultiplayerManager.ClearAfk();
			// A call with nothing hidden restores nothing but still runs the cleanup below, hiding
			// the button and possibly returning the view.
			if (_temporarilyHiddenDecisionDialogs.Count > 0)
			{
				GameObject previouslyHiddenDecisionDialog = _temporarilyHiddenDecisionDialogs.Pop();
				previouslyHiddenDecisionDialog.SetActive(true);

				UIDecisionDialog decisionDialog = previouslyHiddenDecisionDialog.GetComponent<UIDecisionDialog>();
				if (decisionDialog != null)
				{
					decisionDialog.ReturnFromTemporarilyHidden();
				}
			}

			// Once the last hidden dialog is back, the button goes away. If a temporary turn-taker
			// view is open, the display returns to the active turn taker, which is the state the
			// dialog was opened in.
			if (_temporarilyHiddenDecisionDialogs.Count == 0)
			{
				ShowHiddenDecisionDialogButton.gameObject.SetActive(false);

				if (temporaryView != null)
				{
					StartCoroutine(ShowActiveTurnTaker());
				}
			}

			if (IsTutorialMode)
			{
				StartCoroutine(Instance.HandleTutorialSpecialActionEvent(TutorialSpecialAction.MeanwhileReturn));
			}
		}

		public bool IsTemporarilyHidingDecisionDialog()
		{
			return _temporarilyHiddenDecisionDialogs.Count > 0;
		}

		/// <summary>
		/// Called when a dialog closes for good. It removes that dialog from the hidden stack only
		/// when it is the top entry; a dialog deeper in the stack is left in place.
		/// </summary>
		public void CleanupTemporaryDialogState(GameObject hidingDialog)
		{
			if (_temporarilyHiddenDecisionDialogs.Count > 0 && _temporarilyHiddenDecisionDialogs.Peek() == hidingDialog)
			{
				Debug.Log("Cleaning up dialog that was hidden while already temporarily hidden: " + hidingDialog, hidingDialog);
				_temporarilyHiddenDecisionDialogs.Pop();

				if (_temporarilyHiddenDecisionDialogs.Count == 0)
				{
					Debug.Log("No more dialogs left! Hiding the meanwhile button.");
					ShowHiddenDecisionDialogButton.gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Appends the views for the decision's card choices to the caller's list, which the caller
		/// later uses to remove highlights. In portrait it highlights them and updates the action
		/// areas. It also sets the skip button and the hint or blocking text. This can be called
		/// again for the same presentation after the caller has cleared the list.
		/// </summary>
		private IEnumerator PresentNaturalDecision(UIDecisionPresentation presentation, List<UICardView> cardViews) 
		{
			_allowViewingOtherTurnTakers = true;

			HeroTurnTakerController hero = presentation.Decision.HeroTurnTakerController;
			// hero may be null; otherHero is then false, and the non-unilateral branch further
			// down checks it before reading it.
			bool otherHero = hero != null && !hero.IsActiveTurnTakerController;
			ReadOnlyCollection<Card> choices = presentation.CardChoices;
			if (otherHero) 
			{
                bool shouldShowOtherHero = true;

                // Don't pull the camera away if this is an AFKer's hero
                // (AFK should only be displayed for your own hero, or if your hero is AFK)
                if (MultiplayerManager.IsInRoom && !MultiplayerManager.IsControllingHero(hero.TurnTaker.Identifier) && !MultiplayerManager.IsAfk(hero.TurnTaker))
                {
                	shouldShowOtherHero = false;
                }

                if (shouldShowOtherHero)
                {
					// Stored before the landscape popup opens, so the presentation being decided
					// for the other hero is available while the popup is up.
					_otherHeroDecisionPresentation = presentation;

					if (GameConstants.IsLandscape)
					{
						ShowHeroDetailPopup(hero.HeroTurnTaker);
						cardViews.AddRange(heroDetailPopup.FindCardViewsForCards(choices));
					}
					else
					{
						UIHeroCharacterPanel panel = characterPanels[hero.HeroTurnTaker.Identifier] as UIHeroCharacterPanel;
						// Waits for the hero panel to finish showing before looking up card views,
						// so the lookup finds that hero's cards.
						yield return StartCoroutine(panel.ShowHero());
						cardViews.AddRange(FindCardViewsForCards(choices));
						HighlightAndAddDecisionToCards(cardViews, presentation);
						UpdateDecisionActionAreas(presentation, true);
					}
				}
			} 
			else 
			{
				cardViews.AddRange(FindCardViewsForCards(choices));
				HighlightAndAddDecisionToCards(cardViews, presentation);
				UpdateDecisionActionAreas(presentation, true);
			}

			if (presentation.AllowSkip)
			{
				SetSkipButtonEnabled(true, presentation);
			}

			// The deciding player sees Address + ActionHintText. For others, an AFK hero's
			// decision shows TextForVotingPlayers (falling back to the deciding text). During a
			// hero's turn, others see TextForOtherPlayers as a hint; on other turns they see it as
			// blocking text.
			if (presentation.AllowedToMakeDecisionUnilaterally)
			{
				ShowActionHint(presentation.Address + presentation.ActionHintText);
			}
			else
			{
            	if (hero != null && MultiplayerManager.IsAfk(hero.HeroTurnTaker)) 
            	{
            		if (presentation.TextForVotingPlayers != null) 
            		{
            			ShowActionHint(presentation.TextForVotingPlayers);
            		} 
            		else 
            		{ 
            			ShowActionHint(presentation.Address + presentation.ActionHintText); 
            		}
            	}
				else if (GameController.ActiveTurnTaker.IsHero)
				{
					ShowActionHint(presentation.TextForOtherPlayers);
				}
				else
				{
					ShowBlockingText(presentation.TextForOtherPlayers);
				}
			}
		}
		
		/// <summary>
		/// Presents the decision on the table and polls once per frame until it completes. The
		/// presentation is rebuilt whenever a temporary view closes, the controlling player
		/// changes, or tutorial mode ends mid-decision. It can also stop early when the decision
		/// switches to a non-natural style. Afterwards it removes hints, highlights, the skip
		/// button and any camera change, then waits for completion once more.
		/// </summary>
		private IEnumerator ShowNaturalDecision(UIDecisionPresentation presentation, IEnumerable<IDecision> decisionGroup) 
		{
			HeroTurnTakerController hero = presentation.Decision.HeroTurnTakerController;
			bool otherHero = hero != null && !hero.IsActiveTurnTakerController;

			List<UICardView> cardViews = new List<UICardView>();

			yield return StartCoroutine(PresentNaturalDecision(presentation, cardViews));

			bool tutorialMode = IsTutorialMode;

			if (tutorialMode)
			{
				yield return StartCoroutine(Instance.HandleTutorialDecisionPopups(presentation));
			}

        	// A natural decision without a hero controller has no controlling player.
        	Player player = hero != null ? MultiplayerManager.PlayerControllingHero(hero.TurnTaker.Identifier) : null;

			// Set on each frame a temporary view is open. On the first frame after it closes, the
			// presentation is rebuilt once and this is reset, so cards hidden by the temporary
			// view get highlighted again.
			UITurnTakerLayout tempViewChange = null;

			while (!presentation.Decision.Completed)
			{
				global::DebugLogger.LogInfrequent("Waiting for natural decision to complete: " + presentation.Decision.ToStringForMultiplayerDebugging());

				if (temporaryView != null)
				{
					// keep track of the temporary view change to make sure the turn taker updates
					tempViewChange = temporaryView;
				}
				else if (tempViewChange != null)
				{
					tempViewChange = null;
					UnHighlightAndRemoveDecisionFromCards(cardViews);
					cardViews.Clear();
					yield return StartCoroutine(PresentNaturalDecision(presentation, cardViews));
				}

                if (MultiplayerManager.IsInRoom)
                {
                    ApplyRemoteAnswersToDecisions(decisionGroup);

                    // If a newer presentation of this same decision uses a non-natural style, this
                    // loop stops. The final wait at the end of the method then keeps the coroutine
                    // alive until that other presentation completes the decision.
                    if (_currentDecisionPresentation.Decision == presentation.Decision && _currentDecisionPresentation.PresentationStyle != DecisionPresentationStyle.Natural)
                    {
                        // natural decision turned into list decision etc
                        break;
                    }

                    Player newPlayer = hero != null ? MultiplayerManager.PlayerControllingHero(hero.TurnTaker.Identifier) : null;
                    // A change to a different, non-null controlling player rebuilds the highlights
                    // and hint text for the new controller.
                    if (newPlayer != null && newPlayer != player)
                    {
                        player = newPlayer;

                        UnHighlightAndRemoveDecisionFromCards(cardViews);
                        cardViews.Clear();
						yield return StartCoroutine(PresentNaturalDecision(presentation, cardViews));
                    }
                }

				// The saved flag was true when the wait started; IsTutorialMode turning false
				// means the tutorial ended mid-decision. Restrictions are removed and the decision
				// is presented again normally, only once, because tutorialMode is then cleared.
				if (tutorialMode && !IsTutorialMode)
				{
					// tutorial overrode the decision and we don't expect another tutorial to react.
					// We should revert to old code.
					presentation.RemoveRestrictions();

					UnHighlightAndRemoveDecisionFromCards(cardViews);
					cardViews.Clear();
					yield return StartCoroutine(PresentNaturalDecision(presentation, cardViews));
					tutorialMode = false;
				}

				yield return null;
			}

			HideActionHint();
			HideBlockingText();

			UnHighlightAndRemoveDecisionFromCards(cardViews);
			
			if (presentation.AllowSkip)
			{
				SetSkipButtonEnabled(false, null);
			}
			
			// Mirrors the condition in PresentNaturalDecision, so the display is restored only in
			// the cases where it was moved to the other hero.
			if (otherHero) 
			{
	            bool hide = true;

	            // Don't pull the camera back if this is an AFKer's hero
	            // (AFK should only be displayed for your own hero, or if your hero is AFK)
	            if (MultiplayerManager.IsInRoom && !MultiplayerManager.IsControllingHero(hero.TurnTaker.Identifier) && !MultiplayerManager.IsAfk(hero.TurnTaker))
	            {
                	hide = false;
	            }

	            if (hide)
	            {
		            if (GameConstants.IsLandscape)
		            {
		            	HideHeroDetailPopup(true);
		            }
		            else
		            {
						yield return StartCoroutine(ShowActiveTurnTaker());
					}
				}
			}
			else
			{
				UpdateDecisionActionAreas(presentation, false);
			}

			if (powerConfirmDialog.gameObject.activeSelf)
			{
				HidePowerConfirmDialog();
			}
			
			// Only reached with an incomplete decision after the style-change break above. It
			// keeps the caller blocked until the decision is completed.
			while (!presentation.Decision.Completed) 
			{
				global::DebugLogger.LogInfrequent("Natural decision did not get completed, waiting: " + presentation.Decision.ToStringForMultiplayerDebugging());
				yield return null;
			}
		}
		
		/// <summary>
		/// Entry point for presenting any decision. A SelectCardsDecision is never shown itself: it
		/// is split into nested MakeDecision calls. Other decisions get a dialog or natural
		/// presentation unless they are already completed. Afterwards, an active hero passing on a
		/// play, power, draw or incapacitated-ability step skips the rest of that phase.
		/// </summary>
		private IEnumerator MakeDecision(IDecision decision, IEnumerable<IDecision> decisionGroup) 
		{
			Debug.Log("MakeDecision start: " + decision.ToStringForMultiplayerDebugging());

			UIDecisionPresentation presentation = new UIDecisionPresentation(decision, decisionGroup);
			// Read by ShowNaturalDecision to detect a style change. Nested MakeDecision calls
			// overwrite it and set it back to null when they finish.
			_currentDecisionPresentation = presentation;

			if (Instance.IsTutorialMode)
			{
				yield return StartCoroutine(Instance.HandleTutorialDecisionBefore(presentation));
			}

			UIGameActionFactory.Instance.GetComponent<UIDealDamageAction>().TemporarilyHideAllPanels();

			if (decision is SelectCardsDecision)
			{
				Debug.Log("Handling SelectCardsDecision: " + decision);
				SelectCardsDecision select = decision as SelectCardsDecision;

				YesNoDecision yesNo = null;
				// An optional selection first asks yes or no through a nested decision. When
				// NumberOfCards is known, the question carries the amount. disableYesDisabling is
				// true when RequiredDecisions is 0 or less.
				if (select.IsOptional)
				{
					Debug.Log("Optional, creating a YesNo decision first");

					if (select.NumberOfCards.HasValue)
					{
						bool disableYesDisabling = false;
						if (select.RequiredDecisions.HasValue && select.RequiredDecisions.Value <= 0)
						{
							disableYesDisabling = true;
						}

						yesNo = new YesNoAmountDecision(GameController, select.HeroTurnTakerController, select.SelectionType, select.NumberOfCards, disableYesDisabling, false);
					}
					else
					{
						yesNo = new YesNoDecision(GameController, select.HeroTurnTakerController, select.SelectionType, false);
					}
					yield return StartCoroutine(MakeDecision(yesNo, new IDecision[] { yesNo }));
				}
				
				// Only AllAtOnce selections are broken into single choices here, one nested
				// decision per card, each completed before the next. With NumberOfCards 3, three
				// SelectCardDecisions are made in order. With no NumberOfCards, none are made in
				// this method.
				if (select.AllAtOnce && (!select.IsOptional || yesNo.Answer.Value))
				{
					if (select.NumberOfCards.HasValue)
					{
						Debug.Log("Making " + select.NumberOfCards + " select card decisions");
						for (int i = 0; i < select.NumberOfCards.Value; i++)
						{
							SelectCardDecision nextSelection = select.GetNextSelectCardDecision();
							yield return StartCoroutine(MakeDecision(nextSelection, new IDecision[] { nextSelection }));
						}
					}
				}

				// For optional selections, this relies on the nested yes/no decision having an
				// answer by now, since Nullable.Value throws when it has none. Yes or required
				// leads to ReadyForNext; an explicit No leads to FinishedSelecting.
				if ((!select.IsOptional) || (select.IsOptional && yesNo.Answer.Value))
				{
					Debug.Log("Setting ReadyForNext to true");
					select.ReadyForNext = true;
				}
				else
				{
					Debug.Log("Finished selecting");
					select.FinishedSelecting = true;
				}
			}
			else
			{
                // Remote answers are applied before anything is shown. A decision already
                // completed this way skips presentation but still runs the state reset, the
                // tutorial hook and fast-forward below.
                ApplyRemoteAnswersToDecisions(decisionGroup);
                if (!decision.Completed)
                {
                    Instance.HideFastForwarding();

                    bool usedTimer = ShouldStartDecisionTimer(decision);
                    if (usedTimer)
                    {
                        _decisionTimer = StartDecisionTimer();
                        StartCoroutine(_decisionTimer);
                    }

                    UIDecisionDialog dialog = null;
                    bool destroyDialogAfter = false;

                    // List creates a new stacked list, and HandsUpYellWoo builds a fresh dialog
                    // that is destroyed afterwards. The other dialog styles reuse shared
                    // instances. Any style not listed, including natural, leaves dialog null and
                    // falls through to the on-table presentation.
                    switch (presentation.PresentationStyle)
                    {
                        case DecisionPresentationStyle.List:
                            dialog = AddDecisionList();
                            break;
                        case DecisionPresentationStyle.Window:
                            dialog = decisionWindow;
                            break;
                        case DecisionPresentationStyle.YesNoDialog:
                            dialog = yesNoDialog;
                            break;
                        case DecisionPresentationStyle.DamageTypeDialog:
                            dialog = DamageTypeDialog;
                            break;
                        case DecisionPresentationStyle.HandsUpYellWooDialog:
                            GameObject dialogObject = NGUITools.AddChild(UICamera.gameObject, HandsUpYellWooDialogPrefab);
                            dialog = dialogObject.GetComponent<UIHandsUpYellWooDialog>();
                            destroyDialogAfter = true;
                            break;
                        case DecisionPresentationStyle.GiveHighFiveDialog:
                            dialog = GiveHighFiveDialog;
                            break;
                    }

                    if (dialog != null)
                    {
                        yield return StartCoroutine(ShowDecisionDialog(presentation, decisionGroup, dialog));

                        if (destroyDialogAfter)
                        {
                            Destroy(dialog.gameObject);
                            dialog = null;
                        }
                    }
                    else
                    {
                        // A card or turn-taker selection with zero choices is marked
                        // FinishedSelecting and logged. The Completed check below then decides
                        // whether the natural presentation still runs.
                        if (presentation.Decision is SelectCardDecision)
                        {
                            if (presentation.CardChoices.Count() == 0)
                            {
                                SelectCardDecision selectCardDecision = presentation.Decision as SelectCardDecision;
                                selectCardDecision.FinishedSelecting = true;
                                Debug.LogError("A SelectCardDecision was presented, but it had no choices!: " + selectCardDecision);
                            }
                        }
                        else if (presentation.Decision is SelectTurnTakerDecision)
                        {
                            SelectTurnTakerDecision selectTurnTakerDecision = presentation.Decision as SelectTurnTakerDecision;

                            if (selectTurnTakerDecision.Choices.Count() == 0)
                            {
                                selectTurnTakerDecision.FinishedSelecting = true;
                                Debug.LogError("A SelectTurnTakerDecision was presented, but it had no choices!: " + selectTurnTakerDecision);
                            }
                        }

                        // Only present a natural decision if it hasn't already been cancelled
                        if (!presentation.Decision.Completed)
                        {
                            yield return StartCoroutine(ShowNaturalDecision(presentation, decisionGroup));
                        }
                    }

                    if (usedTimer)
                    {
                        StopDecisionTimer();
                    }
                }

				// Cleared only in this branch. In the SelectCardsDecision branch, the nested calls
				// clear it instead.
				_currentDecisionPresentation = null;
				_otherHeroDecisionPresentation = null;

                if (Instance.IsTutorialMode)
                {
                    yield return StartCoroutine(Instance.HandleTutorialDecisionAfter(presentation));
                }
                
                Instance.ShowFastForwardingWithDelay();
            }
            
            // Handle passes for the active turn taker
            if (decision.HeroTurnTakerController != null && decision.HeroTurnTakerController.IsActiveTurnTakerController && GameController.ActiveTurnPhase.CanPerformAction)
            {
                int? actionCount = GameController.Game.ActiveTurnPhase.GetPhaseActionCount();

				string passType = null;

                if (decision is SelectCardDecision) 
                {
                    SelectCardDecision selectCard = decision as SelectCardDecision;
                    if (GameController.ActiveTurnPhase.IsPlayCard)
                    {
                        if (selectCard.SelectionType == SelectionType.PlayCard || selectCard.SelectionType == SelectionType.PlayCardOrPlayArea)
                        {
                            // A null SelectedCard on a play-card choice during the play phase
                            // counts as a pass. The phase is skipped only when the phase has an
                            // action count.
                            if (selectCard.SelectedCard == null)
                            {
                                // player passed on playing a card, skip the rest of this phase
                                if (actionCount.HasValue)
                                {
                                    Debug.Log("Passed on playing a card, skipping rest of play phase.");
                                    passType = "play";

                                   	GameController.Game.ActiveTurnPhase.SkipPhase();
                                }

                            }
                        }
                    }
                }
                else if (decision is UsePowerDecision)
                {
                    UsePowerDecision usePower = decision as UsePowerDecision;
                    if (GameController.Game.ActiveTurnPhase.IsUsePower && usePower.SelectedPower == null)
                    {
                        // player passed on using a power, skip the rest of this phase
                        Debug.Log("Passed on using a power, skipping rest of power phase.");
						passType = "power";

                       	GameController.Game.ActiveTurnPhase.SkipPhase();
                    }
                }
                else if (decision is YesNoDecision)
                {
                    YesNoDecision yesNo = decision as YesNoDecision;
                    if (GameController.Game.ActiveTurnPhase.IsDrawCard && yesNo.SelectionType == SelectionType.DrawCard)
                    {
                        // Only an explicit No counts as a pass; a null answer does not skip the
                        // draw phase.
                        if (!yesNo.Answer.GetValueOrDefault() && yesNo.Answer.HasValue)
                        {
                            // player passed on drawing a card, skip the rest of draw phase
                            Debug.Log("Passed on drawing a card, skipping rest of draw phase.");
							passType = "draw";

                            GameController.Game.ActiveTurnPhase.SkipPhase();
                        }
                    }
                }
                else if (decision is UseIncapacitatedAbilityDecision)
                {
                    UseIncapacitatedAbilityDecision useAbility = decision as UseIncapacitatedAbilityDecision;
                    if (GameController.Game.ActiveTurnPhase.IsUseIncapacitatedAbility && useAbility.SelectedAbility == null)
                    {
                        Debug.Log("Passed on using an ability, skipping rest of ability phase.");
						passType = "incapacitated ability";

						GameController.Game.ActiveTurnPhase.SkipPhase();
                    }
                }

				// show a message of the player passing when viewing someone else's turn
				TurnTaker activeTurnTaker = GameController.ActiveTurnTaker;
				// The announcement wording depends on whether the player had already used actions
				// this phase. After one card played, it reads "<name> skipped the rest of their
				// play phase."; with none used, it reads "<name> skipped their play phase."
				if (passType != null 
					&& MultiplayerManager.ShouldShowMessageToNonControllingHeroes(activeTurnTaker))
				{
					if (GameController.ActiveTurnPhase.PhaseActionCountUsed.HasValue
						&& GameController.ActiveTurnPhase.PhaseActionCountUsed.Value > 0)
					{
						passType = GameController.ActiveTurnTaker.Name + " skipped the rest of their " + passType + " phase.";
					}
					else
					{
						passType = GameController.ActiveTurnTaker.Name + " skipped their " + passType + " phase.";
					}

					// The prompt is awaited, so the caller does not continue until the message's
					// duration has passed.
					yield return StartCoroutine(
						Instance.ShowPromptForDuration(passType, GameConstants.PromptDuration));
				}
            }

            Debug.Log("MakeDecision end: " + decision.ToStringForMultiplayerDebugging());

			// Ends with one more frame of delay, so the caller resumes on the following frame.
			yield return null;
		}
	}
}
