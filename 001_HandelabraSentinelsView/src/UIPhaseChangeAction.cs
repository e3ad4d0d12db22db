using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Holoville.HOTween;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
	/// <summary>
	/// Animates the switch between turn-taker layouts, then lets the game view run the new phase.
	/// </summary>
	public class UIPhaseChangeAction : UIGameAction
	{
		public override bool ImplementsDidApplyActionChanges => true;

		public override IEnumerator DidApplyActionChanges()
		{
			yield return StartCoroutine(AnimatePhaseChange());

			// The HUD is updated only after the animation, so it reflects the new phase.
			UIGameView.Instance.UpdateHUD();
		}

		public override bool ImplementsDidPerformAction => true;
		public override IEnumerator DidPerformAction()
		{
			var phaseChangeAction = gameAction as PhaseChangeAction;

			// garbage phase situation: don't call turn phase run if both are ephemeral
			if (phaseChangeAction.FromPhase == null
			    || phaseChangeAction.ToPhase == null
			    || (!phaseChangeAction.ToPhase.IsEphemeral && !phaseChangeAction.FromPhase.IsEphemeral))
			{
				StartCoroutine(UIGameView.Instance.RunTurnPhase());
			}
			else
			{
				Debug.Log("Ephemeral phase change: not calling RunTurnPhase!");
			}

			yield return null;
		}

		private IEnumerator AnimatePhaseChange()
		{
			// Input stays off for the whole transition and is turned back on only at the end.
			UIGameView.Instance.SetUserInteractionEnabled(false);

			UIDealDamageAction damageAction = UIGameActionFactory.Instance.GetComponent<UIDealDamageAction>();
			damageAction.RemoveAllPanels();

			PhaseChangeAction phaseChangeAction = gameAction as PhaseChangeAction;
			TurnPhase toPhase = phaseChangeAction.ToPhase;
			TurnPhase fromPhase = phaseChangeAction.FromPhase;
			TurnTaker toPhaseTurnTaker = null;
			TurnTaker fromPhaseTurnTaker = null;
			bool animated = false;
			if (toPhase != null)
			{
				toPhaseTurnTaker = toPhase.TurnTaker;
			}

			if (fromPhase != null)
			{
				fromPhaseTurnTaker = fromPhase.TurnTaker;
				// The first phase, which has no from-phase, is not animated.
				animated = true;
			}

			if (UIGameView.Instance.IsTutorialMode)
			{
				yield return StartCoroutine(UIGameView.Instance.HandleTutorialTurnPhaseChange(phaseChangeAction, true));
			}

			UITurnTakerLayout newTurnTakerView = UIGameView.Instance.TurnTakerLayoutForTurnPhase(toPhase);
			bool spawnCards = true;

			// A temporary view takes precedence, since it is what's on screen.
			UITurnTakerLayout fromView = UIGameView.Instance.temporaryView ?? UIGameView.Instance.currentView;

			UIGameView.Instance.ClearCharacterPanelHighlights();

			if (fromView != newTurnTakerView )
			{
				if (fromPhase != null)
				{
					// The page flip is skipped while fast-forwarding or when the setting is off;
					// it falls back to an instant swap.
					if (!UIGameView.Instance.IsFastForwarding && !UIGameView.Instance.IsFastForwardingProgrammatically && PlayerPrefsX.GetBool(GameConstants.UsePageFlipTransitionKey, GameConstants.UsePageFlipDefaultValue))
					{ 
						BookController bookController = UIGameView.Instance.BookController;

						// turn to page 1
						bookController.book.SetPage(1, true);

						UIGameView.Instance.HideFastForwarding();

						// wait until end of frame to ensure it's rendered
						yield return new WaitForEndOfFrame();

						// refresh the book pages
						yield return StartCoroutine(bookController.RenderToBookStartPages());

						// wait until next frame...?
						yield return new WaitForEndOfFrame();

						// enable camera
						bookController.BookCamera.enabled = true;

						// clear cards off previous layout
						fromView.ClearAllCards();

						// while the page is preloaded, hide the from view to prevent weirdness
						fromView.gameObject.SetActive(false);

						if (UIGameView.Instance.IsTutorialMode)
						{
							UIGameView.Instance.TutorialPanel.ClearPopupsImmediate();
						}

						// immediately display the new view to get some effects working
						newTurnTakerView.gameObject.SetActive(true);

						// update the HUD
						UIGameView.Instance.UpdateHUD();

						// make sure the effects library refreshes
						yield return new WaitForEndOfFrame();
						yield return new WaitForEndOfFrame();
						yield return new WaitForEndOfFrame();
						yield return new WaitForEndOfFrame();
						yield return new WaitForEndOfFrame();

						// if new turn is a villain phase, we need to show all over panels and their layouts
						if (toPhaseTurnTaker.IsVillain)
						{
							foreach (UICharacterPanel characterPanel in UIGameView.Instance.heroPanels.Values)
							{
								// show the layout
								characterPanel.cardLocation.gameObject.SetActive(true);

								// show the scroll view if it exists
								if (characterPanel.cardLocation.scrollView != null)
								{
									characterPanel.cardLocation.scrollView.gameObject.SetActive(true);

									characterPanel.cardLocation.scrollView.panel.alpha = 1f;
								}
							}
						}
						foreach (KeyValuePair<string, UICharacterPanel> kvp in UIGameView.Instance.characterPanels)
						{
							// Render textures are turned off so panels appear live on the captured
							// pages; they are re-enabled per panel below.
							kvp.Value.SetRenderTextureEnabled(false, false);
						}

						// wait more
						yield return new WaitForEndOfFrame();

						// immediately transition to the new board state
						newTurnTakerView.TransitionToLayout(toPhaseTurnTaker, false);

						// smart spawn the rest of the cards immediately for the new layout
						yield return StartCoroutine(newTurnTakerView.SpawnCardsForLayout(toPhaseTurnTaker, false));
						// Cards were already spawned for the captured page, so the later spawn
						// step is skipped.
						spawnCards = false;

						// wait a bunch more
						yield return new WaitForEndOfFrame();
						yield return new WaitForEndOfFrame();
						yield return new WaitForEndOfFrame();

						// refresh the book pages
						yield return StartCoroutine(bookController.RenderToBookEndPages());

						// run the page turn!
						if (fromPhase.IsEphemeral || toPhase.IsEphemeral)
						{
							// The argument selects the effect direction: entering an ephemeral
							// phase versus leaving one.
							yield return StartCoroutine(bookController.PerformEphemeralTurnEffect(toPhase.IsEphemeral));
						}
						else
						{
							yield return StartCoroutine(bookController.NextPage());
						}

						// disable camera
						bookController.BookCamera.enabled = false;

						// clear book pages
						bookController.CleanUp();

						// refresh fast forwarding button
						UIGameView.Instance.ShowFastForwardingWithDelay();
					}
					else
					{
						if (UIGameView.Instance.IsTutorialMode)
						{
							yield return StartCoroutine(UIGameView.Instance.TutorialPanel.ClearPopups());
						}
						// clear it out
						fromView.ClearAllCards();

						// immediately hide it
						fromView.gameObject.SetActive(false);

						// show the new view
						newTurnTakerView.gameObject.SetActive(true);

						// show all hero panels no matter what, but only if new turn is a villain phase
						if (toPhaseTurnTaker.IsVillain)
						{
							foreach (UICharacterPanel characterPanel in UIGameView.Instance.heroPanels.Values)
							{
								// show the layout
								characterPanel.cardLocation.gameObject.SetActive(true);

								// show the scroll view if it exists
								if (characterPanel.cardLocation.scrollView != null)
								{
									characterPanel.cardLocation.scrollView.gameObject.SetActive(true);

									characterPanel.cardLocation.scrollView.panel.alpha = 1f;
								}
							}
						}

						// transition to new layout
						newTurnTakerView.TransitionToLayout(toPhaseTurnTaker, animated);
					}
				}
				else
				{
					// setup the initial display
					foreach (UICharacterPanel panel in UIGameView.Instance.characterPanels.Values)
					{
						panel.gameObject.SetActive(true);
					}
				}
			}
			else if (toPhaseTurnTaker.IsHero
			         && toPhaseTurnTaker != fromPhaseTurnTaker)
			{
				yield return StartCoroutine(UIGameView.Instance.heroLayout.RotateCharacterPanels(fromPhaseTurnTaker, toPhaseTurnTaker, animated));
			}

			foreach (KeyValuePair<string, UICharacterPanel> kvp in UIGameView.Instance.characterPanels)
			{
				bool shouldBeEnabled = toPhaseTurnTaker.Identifier == kvp.Key;
				// Only the panel of the new turn taker keeps its render texture on.
				kvp.Value.SetRenderTextureEnabled(shouldBeEnabled, animated, toPhase.IsEphemeral);
				kvp.Value.FocusSprite.gameObject.SetActive(false);
			}

			UIGameView.Instance.FocusedVillainTeamTurnTaker = null;

			if (toPhaseTurnTaker != fromPhaseTurnTaker && spawnCards)
			{
				yield return StartCoroutine(newTurnTakerView.SpawnCardsForLayout(toPhaseTurnTaker, false));
			}

			// Updated last so that fromView lookups during the animation still see the old view.
			UIGameView.Instance.currentView = newTurnTakerView;
			UIGameView.Instance.temporaryView = null;

			if (UIGameView.Instance.IsTutorialMode)
			{
				yield return StartCoroutine(UIGameView.Instance.HandleTutorialTurnPhaseChange(phaseChangeAction, false));
			}

			UIGameView.Instance.SetUserInteractionEnabled(true);
		}
	}
}
