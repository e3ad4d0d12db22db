/*
 * Connects the game engine's action and turn-phase flow to the Unity view. Each engine action
 * passes through four coroutine hooks. Each hook waits for any foreground popup, then runs the
 * matching stage of a UIGameAction, and the last hook also refreshes every character panel.
 * RunTurnPhase saves undo files around a phase, performs its actions until the engine says stop,
 * and then starts the next phase. Other parts cover the multiplayer decision countdown, applying
 * remote or replayed decision answers, undo voting, finding card views and locations, first-frame
 * camera and background setup, and a lazily opened log file.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using Handelabra.Sentinels.Engine.Model;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using System;
using UnityEngine.UI;
using System.Collections.Generic;
using Random = UnityEngine.Random;
using Handelabra;
using ExitGames.Client.Photon.LoadBalancing;

namespace Handelabra.Sentinels.View
{
    public partial class UIGameView : MonoBehaviour
    {
		/// <summary>
		/// The countdown applies only inside a multiplayer room, and only to a decision that has no
		/// hero controller or whose hero this client controls.
		/// </summary>
		private bool ShouldStartDecisionTimer(IDecision decision)
		{
			return MultiplayerManager.IsInRoom && (decision.HeroTurnTakerController == null || (decision.HeroTurnTakerController != null && MultiplayerManager.IsControllingHero(decision.HeroTurnTakerController.HeroTurnTaker.Identifier)));
		}

		/// <summary>
		/// Counts _decisionTimerStart down from 30 seconds by each frame's deltaTime. The loop
		/// stops when the value is cleared, reaches zero, or the player is already AFK. After the
		/// loop the value is cleared and the player is marked AFK.
		/// </summary>
		private IEnumerator StartDecisionTimer()
		{
			this._decisionTimerStart = new float?(30f);
			while (this._decisionTimerStart.HasValue && this._decisionTimerStart.Value > 0f && !MultiplayerManager.IsAfk())
			{
				// The alias refers to this. Subtracting from a nullable float leaves it null if it
				// was null.
				UIGameView _decisionTimerStart = this;
				_decisionTimerStart._decisionTimerStart = _decisionTimerStart._decisionTimerStart - Time.deltaTime;
				yield return null;
			}
			this._decisionTimerStart = null;
			MultiplayerManager.SetAfk(true, null);
			yield return null;
		}

		/// <summary>
		/// Acts only when a timer coroutine handle exists. While the countdown is running, it is
		/// simply reset to a full 30 seconds. If the countdown has already ended and the player is
		/// not AFK, a fresh coroutine replaces the finished one. Without an existing handle this
		/// does nothing, so it never starts the first timer.
		/// </summary>
		private void ResetDecisionTimer()
		{
			if (this._decisionTimer != null)
			{
				if (this._decisionTimerStart.HasValue)
				{
					this._decisionTimerStart = new float?(30f);
					return;
				}
				else if (!MultiplayerManager.IsAfk())
				{
					// Stopping first clears the old handle and value before the new coroutine is
					// stored.
					this.StopDecisionTimer();
					this._decisionTimer = this.StartDecisionTimer();
					base.StartCoroutine(this._decisionTimer);
				}
			}
		}

		/// <summary>
		/// Clears both the handle and the value. Until a new timer is stored, ResetDecisionTimer
		/// will do nothing.
		/// </summary>
		public void StopDecisionTimer()
		{
			if (this._decisionTimer != null)
			{
				base.StopCoroutine(this._decisionTimer);
			}
			this._decisionTimer = null;
			this._decisionTimerStart = null;
		}

		/// <summary>
		/// In a room, the multiplayer DecisionManager does the work and its result is returned.
		/// Offline, with a replay journal loaded, only the first decision is answered in place from
		/// the entry stored under its DecisionIdentifier. Every offline path returns null.
		/// </summary>
		private IDecision ApplyRemoteAnswersToDecisions(IEnumerable<IDecision> decisions)
		{
			if (MultiplayerManager.IsInRoom)
			{
				return MultiplayerManager.Instance.DecisionManager.ApplyRemoteAnswersToDecisions(decisions);
			}

			if (this._replayDecisionAnswers != null)
			{
				// Any decisions after the first are left untouched by the replay.
				IDecision decision = decisions.FirstOrDefault();
				if (decision != null)
				{
					if (this._replayDecisionAnswers.ContainsKey(decision.DecisionIdentifier))
					{
						DecisionAnswerJournalEntry decisionAnswerJournalEntry = this._replayDecisionAnswers[decision.DecisionIdentifier];
						if (decisionAnswerJournalEntry.Skipped)
						{
							Debug.Log("Replay skipping decision: " + decision.ToStringForMultiplayerDebugging());
							decision.Skip();
						}
						else if (decisionAnswerJournalEntry.AutoDecided)
						{
							Debug.Log("Replay auto deciding decision: " + decision.ToStringForMultiplayerDebugging());
							decision.AutoDecide();
						}
						else
						{
							// An entry that is neither skipped nor auto-decided must carry an
							// index. If it has none, a warning is logged and the decision stays
							// unanswered.
							if (decisionAnswerJournalEntry.AnswerIndex != null)
							{
								Debug.Log(string.Concat(new object[]
								{
									"Replay choosing index ",
									decisionAnswerJournalEntry.AnswerIndex,
									" for decision: ",
									decision.ToStringForMultiplayerDebugging()
								}));
								decision.ChooseIndex(decisionAnswerJournalEntry.AnswerIndex.Value);
								// A card selection is marked finished after the single replayed
								// index.
								if (decision is SelectCardDecision)
								{
									(decision as SelectCardDecision).FinishedSelecting = true;
								}
							}
							else
							{
								Debug.LogWarning("Answer entry for " + decision.ToStringForMultiplayerDebugging() + " doesn't actually have an answer: " + decisionAnswerJournalEntry);
							}
						}
					}
					else
					{
						// A missing entry ends the replay for good. The journal is dropped, so
						// later offline calls answer nothing, the fast-forward constants are set
						// to 0.3, and fast-forwarding is turned off.
						Debug.Log("Answer not found for decision, stopping replay: " + decision.ToStringForMultiplayerDebugging());
						this._replayDecisionAnswers = null;
						GameConstants.FastForwardDuration = 0.3f;
						GameConstants.FastForwardSpeedFactor = 0.3f;
						this.IsFastForwarding = false;
					}
				}
				else
				{
					Debug.LogWarning("ApplyRemoteAnswersToDecisions called with empty decision list");
				}
			}
			return null;
		}

		public bool HasDecisionBeenRemotelyAnswered(IDecision decision)
		{
			// Always false outside a room.
			return MultiplayerManager.IsInRoom && MultiplayerManager.Instance.DecisionManager.HasDecisionBeenRemotelyAnswered(decision);
		}

		private RemoteUndo GetRemoteUndo(Dictionary<int, RemoteUndo> votes, IEnumerable<Player> players)
		{
			// Consensus needs two things: as many votes as players, and exactly one distinct
			// UndoFile among them. For example, 3 players with 3 votes for the same file gives the
			// first vote; 2 votes, or 3 votes naming two files, gives null.
			if (votes.Count == players.Count<Player>() && (from v in (votes.Values.Select((RemoteUndo v) => v.UndoFile))
			select v).Distinct<string>().Count<string>() == 1)
			{
				return votes.Values.First<RemoteUndo>();
			}
			return null;
		}

		private void RemoteUndo(RemoteUndo undo, bool isVote)
		{
			// A vote is recorded only if it comes from a player who controls heroes. Votes are
			// keyed by PlayerID, so a second vote from the same player replaces the first. Only
			// the room master checks for consensus.
			if (isVote)
			{
				IEnumerable<Player> playersControllingAnyHeroes = MultiplayerManager.GetPlayersControllingAnyHeroes();
				if (playersControllingAnyHeroes.Any((Player p) => p.ID == undo.PlayerID))
				{
					this._remoteUndoVotes[undo.PlayerID] = undo;
					if (MultiplayerManager.IsRoomMaster)
					{
						RemoteUndo remoteUndo = this.GetRemoteUndo(this._remoteUndoVotes, playersControllingAnyHeroes);
						// A consensus on an empty file name is ignored, so it neither broadcasts
						// nor loads anything.
						if (remoteUndo != null && !string.IsNullOrEmpty(remoteUndo.UndoFile))
						{
							// The final decision answer queue is cleared before the undo is
							// broadcast and loaded locally, so nothing stays queued against the
							// state being abandoned.
							MultiplayerManager.ClearFinalDecisionAnswerQueue();
							MultiplayerManager.SendUndo(remoteUndo.UndoFile, false);
							this.LoadUndoFile(undo.UndoFile, false);
							return;
						}
					}
				}
			}
			else
			{
				// A non-vote undo skips the vote check and loads the file immediately.
				this.LoadUndoFile(undo.UndoFile, false);
			}
		}

		/// <summary>
		/// Collects the distinct players whose vote names this item's Key and whose file still
		/// exists as a save. Players no longer in the current room are dropped.
		/// </summary>
		public IEnumerable<Player> GetPlayersVotingForUndoFileItem(UndoManager.UndoFile undo)
		{
			List<Player> list = new List<Player>();
			IEnumerable<int> items = from v in _remoteUndoVotes.Values
			where v.UndoFile == undo.Key && GameSerializer.DoesSaveFilenameExist(v.UndoFile)
			select v.PlayerID;
			foreach (int playerId in items.Distinct<int>())
			{
				if (MultiplayerManager.PlayersInCurrentRoom.ContainsKey(playerId))
				{
					list.Add(MultiplayerManager.PlayersInCurrentRoom[playerId]);
				}
			}
			return list;
		}

		/// <summary>
		/// Same filtering as the per-item version, but it accepts a vote for any non-empty file
		/// that still exists.
		/// </summary>
		public IEnumerable<Player> GetPlayersVotingForUndo()
		{
			List<Player> list = new List<Player>();
			IEnumerable<int> items = from v in (_remoteUndoVotes.Values)
			where !string.IsNullOrEmpty(v.UndoFile) && GameSerializer.DoesSaveFilenameExist(v.UndoFile)
			select v.PlayerID;
			foreach (int playerId in items.Distinct<int>())
			{
				if (MultiplayerManager.PlayersInCurrentRoom.ContainsKey(playerId))
				{
					list.Add(MultiplayerManager.PlayersInCurrentRoom[playerId]);
				}
			}
			return list;
		}

		public int GetTotalVoteCountForUndo()
		{
			// This counts votes, not players. Because votes are stored by PlayerID in RemoteUndo,
			// a player who votes again does not add a second vote.
			int count = (from v in (_remoteUndoVotes.Values)
			where !string.IsNullOrEmpty(v.UndoFile) && GameSerializer.DoesSaveFilenameExist(v.UndoFile)
			select v).Count<RemoteUndo>();
			return count;
		}

		private void LogErrorOnFastCoroutines(string context)
		{
			// Each action hook calls this first, and it logs an error if fast coroutines are still
			// switched on when a view hook begins.
			if (GameController.PeekFastCoroutines())
			{
				Debug.LogError("ForceFastCoroutines is on inappropriately! " + context);
			}
		}

		/// <summary>
		/// Picks which active Ennead character card the villain panel should react to. The action's
		/// card source is checked first, except for ModifyDealDamageAction. For damage, the damage
		/// source wins over the target. Otherwise the card being played or moved is used. Returns
		/// null when none of these is an active Ennead character.
		/// </summary>
		private Card EnneadCardForAction(GameAction action)
		{
			Card card = null;
			if (action.CardSource != null && action.CardSource.Card.IsActiveEnneadCharacter && !(action is ModifyDealDamageAction))
			{
				card = action.CardSource.Card;
			}
			else if (action is DealDamageAction)
			{
				DealDamageAction dealDamageAction = action as DealDamageAction;
				if (dealDamageAction.DamageSource != null && dealDamageAction.DamageSource.IsCard && dealDamageAction.DamageSource.Card.IsActiveEnneadCharacter)
				{
					card = dealDamageAction.DamageSource.Card;
				}
				else if (dealDamageAction.Target != null && dealDamageAction.Target.IsActiveEnneadCharacter)
				{
					card = dealDamageAction.Target;
				}
			}
			else if (action is PlayCardAction)
			{
				PlayCardAction playCardAction = action as PlayCardAction;
				if (playCardAction.CardToPlay != null && playCardAction.CardToPlay.IsActiveEnneadCharacter)
				{
					card = playCardAction.CardToPlay;
				}
			}
			else if (action is MoveCardAction)
			{
				MoveCardAction moveCardAction = action as MoveCardAction;
				if (moveCardAction.CardToMove != null && moveCardAction.CardToMove.IsActiveEnneadCharacter)
				{
					card = moveCardAction.CardToMove;
				}
			}
			return card;
		}

		IEnumerator WillPerformAction(GameAction action)
		{
			DebugLogger.Log("WillPerformAction start: " + action, null);

			LogErrorOnFastCoroutines("WillPerformAction");

			// Wait while popup is in the foreground
			while (IsForegroundElementPresent(this))
			{
				yield return null;
			}

			// Hide the other turn taker views
			this._allowViewingOtherTurnTakers = false;

			Card enneadCard = this.EnneadCardForAction(action);
			if (enneadCard != null)
			{
				Debug.Log("Ennead character will perform an action: " + action);
				// This is started without yield, so the Ennead animation runs alongside the rest
				// of the hook.
				base.StartCoroutine(this.villainPanel.WillPerformEnneadAction(enneadCard));
			}

			UIGameAction uiGameAction = UIGameActionFactory.GetAction(Instance.currentView, action);
			if (uiGameAction != null && uiGameAction.ImplementsWillPerformAction)
			{
				// Yielding on StartCoroutine makes the hook wait until the UI action's stage
				// finishes before it logs its end.
				yield return base.StartCoroutine(uiGameAction.WillPerformAction());
			}

			DebugLogger.Log("WillPerformAction end: " + action, null);

			yield break;
		}

		IEnumerator DidPerformAction(GameAction action)
		{
			DebugLogger.Log("DidPerformAction start: " + action, null);

			LogErrorOnFastCoroutines("DidPerformAction");

			// Wait while popup is in the foreground
			while (IsForegroundElementPresent(this))
			{
				yield return null;
			}

			// Update the effects icons
			if (heroPanels.ContainsKey("TheNaturalist"))
			{
				heroPanels["TheNaturalist"].UpdateAllowedEffects();
				if (heroPanels.ContainsKey("Guise"))
				{
					heroPanels["Guise"].UpdateAllowedEffects();
				}
			}

			UIGameAction uiGameAction = UIGameActionFactory.GetAction(Instance.currentView, action);
			if (uiGameAction != null && uiGameAction.ImplementsDidPerformAction)
			{
				yield return base.StartCoroutine(uiGameAction.DidPerformAction());
			}

			DebugLogger.Log("DidPerformAction end: " + action, null);

			yield break;
		}

		IEnumerator WillApplyActionChanges(GameAction action)
		{
			DebugLogger.Log("WillApplyActionChanges start: " + action, null);

			LogErrorOnFastCoroutines("WillApplyActionChanges");

			// Wait while popup is in the foreground
			while (IsForegroundElementPresent(this))
			{
				yield return null;
			}

			UIGameAction uiGameAction = UIGameActionFactory.GetAction(Instance.currentView, action);
			if (uiGameAction != null && uiGameAction.ImplementsWillApplyActionChanges)
			{
				yield return base.StartCoroutine(uiGameAction.WillApplyActionChanges());
			}

			DebugLogger.Log("WillApplyActionChanges end: " + action, null);

			yield break;
		}

		IEnumerator DidApplyActionChanges(GameAction action)
		{
			DebugLogger.Log("DidApplyActionChanges start: " + action, null);

			LogErrorOnFastCoroutines("DidApplyActionChanges");

			// Wait while popup is in the foreground
			while (IsForegroundElementPresent(this))
			{
				yield return null;
			}

			// Make any view-level changes necessary
			UIGameAction uiGameAction = UIGameActionFactory.GetAction(Instance.currentView, action);
			if (uiGameAction != null && uiGameAction.ImplementsDidApplyActionChanges)
			{
				yield return base.StartCoroutine(uiGameAction.DidApplyActionChanges());
			}

			// Update the HP, Status Cards Text, cards in play/deck/hand/etc. for all panels
			this.UpdateAllPanels();

			DebugLogger.Log("DidApplyActionChanges end: " + action, null);

			yield break;
		}

		private void UpdateAllPanels()
		{
			// HP is updated only for turn takers that have a character card. Counts, deck and
			// discard HUDs are updated for every panel that has a turn taker.
			foreach (UICharacterPanel panel in this.characterPanels.Values)
			{
				if (panel.turnTaker != null)
				{
					if (panel.turnTaker.CharacterCard != null)
					{
						panel.UpdateHP();
					}
					panel.UpdateCardCounts();
					panel.UpdateDeckHUD();
					panel.UpdateDiscardPileHUD();
				}
			}
		}

		/// <summary>
		/// Runs the active phase from start to finish. The undo save before the phase is skipped
		/// for start and end phases. The loop then performs phase actions for as long as the engine
		/// allows. Afterwards a "before" undo file is saved and the next phase is started.
		/// </summary>
		public IEnumerator RunTurnPhase(bool saveUndoFile = true)
		{
			var phase = GameController.ActiveTurnPhase;

			// For example, a hero's play phase with saveUndoFile true is saved, while a start
			// phase is not saved unless the villain start-of-turn flag is set.
			bool saveUndo = saveUndoFile && phase != null && !phase.IsStart && !phase.IsEnd;
			if (UIReplaceTurnTakerAction.ShouldSaveVillainStartOfTurn && saveUndoFile && phase != null && phase.IsStart)
			{
				// The flag is cleared once it is used, so only one start phase gets this extra
				// save.
				UIReplaceTurnTakerAction.ShouldSaveVillainStartOfTurn = false;
				saveUndo = true;
			}

			if (saveUndo)
			{
				var didSaveUndo = UndoManager.SaveUndoFile(GameController.Game, null, true, true);
				// After a successful save, any surplus next undo file is pruned. If the save fails
				// inside a room, the resync panel is shown.
				if (didSaveUndo)
				{
					UndoManager.DeleteNextUndoFileIfNeeded(this);
				}
				else if (MultiplayerManager.IsInRoom)
				{
					ResyncPanel.Show(false);
				}
			}

			// Unused assets are unloaded and a garbage collection is forced once per phase, before
			// its actions run.
			Resources.UnloadUnusedAssets();
			System.GC.Collect();

			TurnTakerController activeTurnTakerController = GameController.ActiveTurnTakerController;
			// Stays null unless the active turn taker controller is a hero.
			HeroTurnTakerController hero = null;
			if (activeTurnTakerController != null && activeTurnTakerController.IsHero)
			{
				hero = activeTurnTakerController.ToHero();
			}
			//while there are more actions in this turn phase, do it.
			while (GameController.CanPerformPhaseAction(phase))
            {
				// The HUD is refreshed before each action in the phase.
				UpdateHUD();
				if (phase.IsPlayCard)
				{
					if (phase.TurnTaker.IsHero)
					{
						// A hero's phase lets the player pick a card from hand. Any other turn
						// taker plays its top card through the active controller.
						yield return base.StartCoroutine(GameController.SelectAndPlayCardFromHand(hero, true, null, null, false, false, true, null));
					}
					else
					{
						yield return base.StartCoroutine(GameController.PlayTopCard(null, activeTurnTakerController, false, 1, false, null, null, null, false, null, false, false, false, null));
                    }
				}
                else if (phase.IsUsePower)
				{
					yield return base.StartCoroutine(GameController.SelectAndUsePower(hero, true, null, 1, true, null, false, false, true, true, null));
				}
				else if (phase.IsDrawCard)
				{
					yield return base.StartCoroutine(GameController.DrawCard(hero.HeroTurnTaker, true, null, true, null, null));
				}
				else if (phase.IsUseIncapacitatedAbility)
				{
					yield return base.StartCoroutine(GameController.SelectAndUseIncapacitatedAbility(hero));
				}
			}

			// A positive action count remaining for a hero's play phase after the loop means plays
			// were left unused. In that case the engine is asked for a message, which is sent at
			// high priority if one exists.
			if (phase.IsPlayCard && phase.TurnTaker.IsHero && hero != null)
			{
				int? actionCount = phase.GetPhaseActionCount();
				if (actionCount != null && actionCount > 0)
				{
					string message = GameController.GetTryToPlayCardMessage(hero, false, null, null, true);
					if (message != null)
					{
						yield return base.StartCoroutine(GameController.SendMessageAction(message, Priority.High, null, null, false));
					}
				}
			}

			UnityEngine.Debug.Log("RunTurnPhase trying SaveBeforeUndoFileIfAppropriate");
			if (phase != null)
			{
				// This runs even when the earlier save was skipped. Success and failure are
				// handled the same way as before the phase.
				var didSaveUndo = UndoManager.SaveBeforeUndoFileIfAppropriate(GameController);
				if (didSaveUndo)
				{
					UndoManager.DeleteNextUndoFileIfNeeded(this);
				}
				else if (MultiplayerManager.IsInRoom)
				{
					ResyncPanel.Show(false);
				}
			}
			//current turn phase is done. Move to the next one
			UnityEngine.Debug.Log("RunTurnPhase calling EnterNextTurnPhase");
			// This is not yielded, so the phase's coroutine ends while the next phase runs in its
			// own coroutine.
			base.StartCoroutine(GameController.EnterNextTurnPhase());
		}

		public IEnumerable<UICardView> FindAllCardViews()
		{
			// Check the current view and all the character panels
			UITurnTakerLayout view = this.temporaryView ?? this.currentView;
			// temporaryView takes precedence over currentView when it is set.
			List<UICardView> cardViews = view.GetComponentsInChildren<UICardView>().ToList<UICardView>();
			foreach (UICharacterPanel panel in this.characterPanels.Values)
			{
				cardViews.AddRange(panel.GetComponentsInChildren<UICardView>());
			}
			// The Where filter is deferred, so IsBeingDestroyed is checked again each time the
			// result is enumerated.
			return cardViews.Where((UICardView c) => !c.IsBeingDestroyed);
		}

		/// <summary>
		/// Cards are matched by reference, in input order. A card with no view is skipped, so the
		/// result can be shorter than the input. A null input logs an error and returns an empty
		/// list.
		/// </summary>
		public IEnumerable<UICardView> FindCardViewsForCards(IEnumerable<Card> cards)
		{
			List<UICardView> cardViews = new List<UICardView>();
			if (cards != null)
			{
				IEnumerable<UICardView> allCardViews = this.FindAllCardViews();
				foreach (Card card in cards)
				{
					// Each lookup enumerates all views again through the deferred filter, so the
					// cost grows with cards times views.
					UICardView cardView = allCardViews.FirstOrDefault((UICardView v) => object.ReferenceEquals(v.Card, card));
					if (cardView != null)
					{
						cardViews.Add(cardView);
					}
				}
			}
			else
			{
				Debug.LogError("FindCardViewsForCards called with null cards!");
			}
			return cardViews;
		}

		public UICardView FindCardViewForCard(Card card)
		{
			IEnumerable<UICardView> allCardViews = this.FindAllCardViews();
			// Null when no live view holds this exact card instance.
			UICardView cardView = allCardViews.FirstOrDefault((UICardView v) => object.ReferenceEquals(v.Card, card));
			return cardView;
		}

		public UICardLocation FindCardLocation(Location location)
		{
			UICardLocation cardLocation = null;
			// Follows the chain of owner cards up to the first one that is not itself next to a
			// card, and uses that card's next-to area. For example, if A is next to B and B is
			// next to C, the result is C's area. A missing view anywhere along the chain gives
			// null.
			if (location.Name == LocationName.NextToCard)
			{
				UICardView cardView = Instance.FindCardViewForCard(location.OwnerCard);
				while (cardView != null && cardView.Card.Location.IsNextToCard)
				{
					cardView = Instance.FindCardViewForCard(cardView.Card.Location.OwnerCard);
				}
				if (cardView != null)
				{
					cardLocation = cardView.NextToCardLocation;
				}
			}
			else if (location.OwnerTurnTaker != null && location.OwnerTurnTaker.IsVillain)
			{
				if (location.Name == LocationName.PlayArea)
				{
					cardLocation = this.currentView.villainCardsInPlayArea;
				}
			}
			else if (location.OwnerTurnTaker != null && location.OwnerTurnTaker.IsEnvironment)
			{
				if (location.Name == LocationName.PlayArea)
				{
					cardLocation = this.currentView.environmentCardsInPlayArea;
				}
			}
			else if (location.OwnerTurnTaker == GameController.ActiveTurnTaker)
			{
				if (location.Name == LocationName.PlayArea)
				{
					cardLocation = this.currentView.cardsInPlayArea;
				}
				else if (location.Name == LocationName.Hand)
				{
					cardLocation = this.currentView.handArea;
				}
			}
			return cardLocation;
		}

		private IEnumerator InitializeCameras()
		{
			// Waiting for the end of the first frame lets other objects in the scene initialise
			// before the search.
			yield return new WaitForEndOfFrame();

			GameObject[] cameras;
			do
			{
				// Each pass disables every camera tagged MainCamera. The loop repeats every frame
				// until at least one is found.
				cameras = GameObject.FindGameObjectsWithTag("MainCamera");
				for (int i = 0; i < cameras.Length; i++)
				{
					Camera camera = cameras[i].GetComponent<Camera>();
					UnityEngine.Debug.Log("Turning off camera " + camera.name);
					camera.enabled = false;
				}

				yield return new WaitForEndOfFrame();
			}
			while (cameras.Length == 0);

			// Enable the panel of the active turn taker, otherwise of the first turn taker
			TurnTaker tt = GameController.ActiveTurnTaker ?? GameController.AllTurnTakers.First();
			UICharacterPanel panel = this.characterPanels[tt.Identifier];
			UnityEngine.Debug.Log("Turning on camera for panel " + panel.name);
			panel.SetRenderTextureEnabled(true, false, false);
		}

		private void InitializeStaticRenderTextures()
		{
			// RenderTexture.active is global state, so it is saved here and restored at the end.
			RenderTexture lastRenderTexture = RenderTexture.active;

			//Initialize the character panels with a base color
			TurnTaker tt = GameController.ActiveTurnTaker ?? GameController.AllTurnTakers.First();
			UICharacterPanel panel = this.characterPanels[tt.Identifier];
			Color color = new Color(200f, 200f, 200f);
			foreach(RenderTexture renderTexture in panel.renderTexturePanel.renderTextures)
			{
				RenderTexture.active = renderTexture;
				GL.Clear(true, true, color);
			}
			panel.SetRenderTextureEnabled(true, false, false);
			RenderTexture.active = lastRenderTexture;
		}

		private void InitializeStaticEnvironmentTextures(TurnTaker environment)
		{
			// Records which background indices are already taken, so panels get distinct
			// backgrounds until all are used.
			HashSet<int> usedBackgrounds = new HashSet<int>();
			bool useEnvironmentBackgrounds = PlayerPrefsX.GetBool(GameConstants.UseEnvironmentBackgroundsKey, GameConstants.UseEnvironmentBackgroundsDefaultValue);
			Debug.Log("Initializing " + this.characterPanels.Count + " panels with " + GameConstants.NumberOfEnvironmentBackgrounds + " textures");
			foreach (var pair in this.characterPanels)
			{
				int? settingsVariantBackgroundIndex = null;
				// Once every background index is used, the remaining panels get null and use a
				// color background. For example, 5 panels and 3 backgrounds gives 3 distinct
				// textures and 2 colors.
				if (useEnvironmentBackgrounds && usedBackgrounds.Count < GameConstants.NumberOfEnvironmentBackgrounds)
				{
					// Pick a background index that hasn't been used yet, to avoid having the same background twice
					int index;
					do
					{
						// The retry loop always ends, because the count check guarantees that at
						// least one index is still free.
						index = Random.Range(0, GameConstants.NumberOfEnvironmentBackgrounds);
					} while (usedBackgrounds.Contains(index));

					usedBackgrounds.Add(index);
					settingsVariantBackgroundIndex = index;
				}

				// Loads for all panels start at the same time and are not awaited here.
				this.StartCoroutine(this.InitializeBackground(pair.Value, environment, settingsVariantBackgroundIndex));
			}

			//the one you will be able to see to begin with is the character panel of whose turn it to begin with
			TurnTaker tt = GameController.ActiveTurnTaker ?? GameController.Game.TurnTakers.First();
			UICharacterPanel panel = this.characterPanels[tt.Identifier];
			panel.SetRenderTextureEnabled(true, false, false);
		}

		private IEnumerator InitializeBackground(UICharacterPanel panel, TurnTaker environment, int? textureIndex)
		{
			bool useColor = true;
			// A color background is used when no index was given or when the loaded texture has no
			// mainTexture.
			if (textureIndex != null)
			{
				yield return StartCoroutine(ResourceHelper.LoadEnvironmentPanelTextureAsync(this, panel.renderTexturePanel.texture, environment, textureIndex.Value));
				if (panel.renderTexturePanel.texture.mainTexture != null)
				{
					useColor = false;
				}
			}

			if (useColor)
			{
				panel.UseColorBackground();
			}
		}

		public void OnShowMenu()
		{
			// Opening the menu sets a flag on the feedback panel to capture a screenshot.
			this.FeedbackPanel.ShouldCaptureScreenshot = true;
		}

		private void WriteLogFileOutput(string message, bool append = true)
		{
			// The stream opens on the first write. append only matters on the call that opens it.
			// AutoFlush puts each line on disk as soon as it is written.
			if (LogFileOutput == null)
			{
				string path = GameSerializer.GetLogFilePath();
				Debug.Log("Opening log file " + path);
				LogFileOutput = new StreamWriter(path, append);
				LogFileOutput.AutoFlush = true;
			}
			LogFileOutput.WriteLine(message);
		}

		public void CloseLogFileOutput()
		{
			if (LogFileOutput != null)
			{
				LogFileOutput.Flush();
				LogFileOutput.Close();
				// Clearing the field means the next write opens the file again, appending by
				// default.
				LogFileOutput = null;
			}
		}
	}
}
