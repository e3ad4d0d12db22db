/*
 * Reusable trigger responses for card controllers. Each one wraps one or more engine actions, such
 * as destroying, cancelling, dealing damage, discarding, playing a deck's top card, adding status
 * effects or flipping. Each is run through the same pattern: start it as a Unity coroutine when
 * UseUnityCoroutines is set, otherwise exhaust it synchronously and yield null. Many responses
 * gate their main action on a result list filled by an earlier decision coroutine, such as a card
 * selection, a yes/no answer or a unanimous vote. TakeAFullTurnNow and
 * RestorePreviousTurnPhaseResponse work as a pair: the first saves the current phase, installs a
 * temporary trigger and jumps to another turn taker's start phase, and the second fires when that
 * turn ends and sends play back to the saved phase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public partial class CardController
    {
		/// <summary>
		/// Gives ttc an extra turn in the middle of the current one. The phase that is active now
		/// is captured in the trigger's closure. The trigger matches the change out of ttc's end
		/// phase when that phase has this card as its EphemeralSource and the next phase has none.
		/// Its response rewrites that change to return to the saved phase. ttc.TurnTaker.TurnPhases
		/// must contain a start phase, because First throws InvalidOperationException on an empty
		/// sequence.
		/// </summary>
		public IEnumerator TakeAFullTurnNow(TurnTakerController ttc)
        {
            //Keep what current phase we're in
            TurnPhase previousTurnPhase = this.GameController.ActiveTurnPhase;

            //Add a temporary trigger to bring us back to where we were when we are finished
            Func<PhaseChangeAction, bool> casc = (PhaseChangeAction p) => p.FromPhase.EphemeralSource == Card
                                            && p.FromPhase.TurnTaker == ttc.TurnTaker && p.FromPhase.IsEnd && p.ToPhase.EphemeralSource == null;

            // The variable is declared before it is assigned so the response lambda can pass the
            // trigger to itself for removal. C# rejects a local that is read inside its own
            // initializer.
            ITrigger temporaryTrigger = null;
            // Before timing lets the response edit the PhaseChangeAction's ToPhase before the
            // change takes effect. The Hidden type keeps this bookkeeping trigger out of view.
            temporaryTrigger = new Trigger<PhaseChangeAction>(GameController,
                                                                casc,
                                                                p => RestorePreviousTurnPhaseResponse(p, temporaryTrigger, previousTurnPhase),
                                                                new TriggerType[] { TriggerType.Hidden },
                                                                TriggerTiming.Before,
                                                                GetCardSource());

            // The trigger goes on the temporary list so that RemoveTemporaryTrigger can take it
            // off again after its single firing.
            AddTrigger(AddToTemporaryTriggerList(temporaryTrigger));
            // Jumps to the first phase of ttc's turn flagged IsStart. Everything after that is
            // driven by the normal phase flow until the temporary trigger catches the end of that
            // turn.
            IEnumerator skipE = SkipToTurnPhase(ttc.TurnTaker.TurnPhases.Where((TurnPhase tp) => tp.IsStart).First<TurnPhase>(), true, false);
            // Same dispatch used throughout: Unity runs the inner coroutine across frames, while
            // the engine-only path drains it completely before this method yields once.
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(skipE);
            }
            else
            {
                this.GameController.ExhaustCoroutine(skipE);
                yield return null;
            }
        }

        /// <summary>
        /// Runs when the borrowed turn ends. It edits the pending phase change in place rather than
        /// starting a new one, so the game resumes at previousTurnPhase with no intermediate phase.
        /// </summary>
        private IEnumerator RestorePreviousTurnPhaseResponse(PhaseChangeAction a, ITrigger trigger, TurnPhase previousTurnPhase)
        {
            a.ToPhase = previousTurnPhase;
            // Turning off trigger responses for this change stops phase-change triggers from
            // reacting to the jump back as if it were an ordinary phase transition.
            a.AllowTriggersToRespond = false;
            a.ResetPhaseActionCount = false; //This is important or Victory From Death doesn't work
            // The trigger is removed on its first firing, so a later end of the same turn taker's
            // turn is not redirected again.
            RemoveTemporaryTrigger(trigger, true);
            // A one-shot card is moved only after the extra turn is over. It goes to its owner's
            // trash, or out of the game when its turn taker is incapacitated or out of the game.
            if (this.Card.IsOneShot)
            {
                Location location = this.TurnTaker.Trash;
                if (this.TurnTaker.IsIncapacitatedOrOutOfGame)
                {
                    location = this.TurnTaker.OutOfGame;
                }
                IEnumerator moveE = MoveCard(this.Card, location, false, false, false, true, false, null, null, null, false, false, false);
                if (UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(moveE);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(moveE);
                    yield return null;
                }
            }
            yield break;
        }

        /// <summary>
        /// Prevents dd by letting the decision maker move one card from under card to that card
        /// owner's trash. The damage is cancelled only when the move actually happens. When the
        /// action is not real, the damage is cancelled directly with no choice made. If no card
        /// under card qualifies, a message is shown instead and the damage stands.
        /// </summary>
        public IEnumerator MoveUnderCardToTrashToPreventDamage(Card card, DealDamageAction dd, bool hideAndRandomizeChoices = false)
        {
            // Checks whether at least one card under card has no controller making it
            // indestructible (the check returns null). For example, three cards under it with one
            // indestructible passes. Any is false on an empty location, so a card with nothing
            // under it also takes the message branch.
            if (FindCardsWhere((Card c) => c.Location == card.UnderLocation).Any(c => this.DoesAnyCardControllerMakeAnotherCardIndestructible(c) == null))
            {
                if (this.IsRealAction())
                {
                    List<SelectCardDecision> storedResults = new List<SelectCardDecision>();
                    IEnumerable<Card> cardList = null;
                    if (hideAndRandomizeChoices)
                    {

                        // Shuffling before a stable OrderBy keeps the cards grouped by owner name
                        // but in random order within each owner. Flipping them face down makes the
                        // pick blind.
                        cardList = this.FindCardsWhere((Card c) => c.Location == card.UnderLocation).ToList().Shuffle(RNG).OrderBy((Card c) => c.Owner.Name);
                        cardList.ForEach((Card c) => c.SetFlipped(true));
                    }
                    else
                    {
                        cardList = this.FindCardsWhere((Card c) => c.Location == card.UnderLocation).OrderBy((Card c) => c.Owner.Name);
                    }
                    // The decision lands in storedResults, which is read after the coroutine
                    // finishes.
                    IEnumerator e = this.SelectCard(this.DecisionMaker, SelectionType.MoveCardToTrash, cardList, storedResults, false, false, true);
                    if (UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(e);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(e);
                        yield return null;
                    }

                    // Face-down cards are turned back up whatever was chosen, before any move
                    // happens.
                    if (hideAndRandomizeChoices)
                    {
                        cardList.ForEach((Card c) => c.SetFlipped(false));
                    }
                    
                    if (storedResults.Count() > 0)
                    {
                        // Only a completed decision with a real selection counts. A declined or
                        // empty choice leaves the damage untouched.
                        SelectCardDecision scd = storedResults.Where((SelectCardDecision d) => d.Completed && d.SelectedCard != null).FirstOrDefault<SelectCardDecision>();
                        if (scd != null)
                        {
                            List<MoveCardAction> storedResultsMove = new List<MoveCardAction>();
                            // The card goes to its own owner's trash, which need not be this
                            // card's turn taker's trash. storedResultsMove records whether the
                            // move took place.
                            e = this.MoveCard(scd.SelectedCard, scd.SelectedCard.Owner.Trash, false, false
                                                            , false, true, true, storedResults.CastEnumerable<SelectCardDecision, IDecision>(), null, storedResultsMove
                                                            , false, false, false);
                            if (UseUnityCoroutines)
                            {
                                yield return this.GameController.StartCoroutine(e);
                            }
                            else
                            {
                                this.GameController.ExhaustCoroutine(e);
                                yield return null;
                            }
                            // If something stops the move, DidMoveCard is false and the damage is
                            // not cancelled.
                            if (this.DidMoveCard(storedResultsMove))
                            {
                                e = this.CancelAction(dd, true, true);
                                if (UseUnityCoroutines)
                                {
                                    yield return this.GameController.StartCoroutine(e);
                                }
                                else
                                {
                                    this.GameController.ExhaustCoroutine(e);
                                    yield return null;
                                }
                            }
                        }
                    } 
                }
                else
                {
                    // When the action is not real, the damage is cancelled without asking for a
                    // selection or moving any card.
                    IEnumerator e = this.CancelAction(dd, true, true);
                    if (UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(e);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(e);
                        yield return null;
                    }
                }
            }
            else
            {
                // This branch is also reached when nothing at all lies under card.
                IEnumerator e = this.SendMessage("All cards under " + card.Title + " are indestructible and cannot be removed from play to prevent the damage!", Priority.Medium, null, true);
                if (UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(e);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(e);
                    yield return null;
                }
            }
            yield break;

        }

        /// <summary>
        /// Generic response that cancels whatever action fired the trigger.
        /// </summary>
        protected IEnumerator CancelResponse(GameAction action)
        {
            IEnumerator cancelE = this.CancelAction(action, true, true);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(cancelE);
            }
            else
            {
                this.GameController.ExhaustCoroutine(cancelE);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Deals the given damage and, if none reaches target, destroys this card instead. For
        /// example, if the damage is prevented, DidDealDamage returns false and this card is
        /// destroyed.
        /// </summary>
        protected IEnumerator DealDamageOrDestroyThisCardResponse(GameAction gameAction, Card damageSource, Card target, int amount, DamageType damageType, bool isIrreducible = false)
        {
            List<DealDamageAction> storedResults = new List<DealDamageAction>();
            // This card is captured before the damage so the check afterwards can tell whether the
            // controller still refers to the same card.
            Card thisCard = this.Card;
            IEnumerator dealDamageE = this.DealDamage(damageSource, target, amount, damageType, isIrreducible, true, false, null, storedResults, null);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(dealDamageE);
            }
            else
            {
                this.GameController.ExhaustCoroutine(dealDamageE);
                yield return null;
            }
            if (Card == thisCard && (!DidDealDamage(storedResults, target))) //The coroutine wasn't cancelled and didn't deal damage
            {
                IEnumerator destroyCardE = this.DestroyCard(Card);
                if (UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(destroyCardE);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(destroyCardE);
                    yield return null;
                }
            }
            yield break;
        }


        

        /// <summary>
        /// Destroys this card whenever the trigger fires. The triggering action is not consulted.
        /// </summary>
        protected IEnumerator DestroyThisCardResponse(GameAction triggerAction)
        {
            var destroy = DestroyCard(Card);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(destroy);
            }
            else
            {
                GameController.ExhaustCoroutine(destroy);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Offers all active heroes one shared choice: if they unanimously agree, every player
        /// discards one card and this card is destroyed. The offer is made only when
        /// DoAllNonFlippedHeroesHaveCardsInHand holds. Otherwise players get a high-priority
        /// message and the same text goes to the debug log.
        /// </summary>
        protected IEnumerator EachPlayerMayDiscardOneCardToDestroyThisCardResponse(GameAction triggerAction)
        {
            Log.Debug("Each player may discard 1 card each to destroy " + Card.Title);
            List<bool> storedResults = new List<bool>();
            if (DoAllNonFlippedHeroesHaveCardsInHand)
            {
                //query all of them, if they all agree discard 1 for them and destroy the card
                var decisionE = this.MakeUnanimousDecision(
                                                           hero => hero.IsIncapacitatedOrOutOfGame == false,
                                                           SelectionType.DiscardCard,
                                                           1, //1 card each
                                                           false, //don't required, it is not automatic
                                                           storedResults
                                                           );

                if (UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(decisionE);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(decisionE);
                    yield return null;
                }

                // The vote result is the first stored boolean. An empty list counts as a refusal,
                // so nothing is discarded or destroyed.
                if (storedResults.Count() > 0 && storedResults.First())
                {
                    IEnumerator e = this.EachPlayerDiscardsCards(1, 1, null, true, default(int?), false, null);
                    if (UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(e);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(e);
                        yield return null;
                    }
                    // Destruction follows the discards directly and does not check how many cards
                    // were actually discarded.
                    e = this.DestroyCard(Card);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(e);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(e);
                        yield return null;
                    }
                }
            }
            else
            {
                IEnumerator message = GameController.SendMessageAction("Not all players have enough cards to discard for " + Card.Title + ".",
                                                                   Priority.High, GetCardSource(), new Card[] { Card }, false);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(message);
                }
                else
                {
                    GameController.ExhaustCoroutine(message);
                    yield return null;
                }
                Log.Debug("Not all players have enough cards to discard for " + Card.Title + ".");
            }

            yield break;

        }

        /// <summary>
        /// Makes the triggering damage action immune, through ImmuneToDamage, so the target takes
        /// none of it.
        /// </summary>
        protected IEnumerator ImmuneToDamageResponse(DealDamageAction action)
        {
            var immuneE = ImmuneToDamage(action);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(immuneE);	
            }
            else
            {
                GameController.ExhaustCoroutine(immuneE);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Lets a single hero player discard one card to destroy this card. The offer requires at
        /// least one hero with a card in hand. The selection is limited to heroes that have cards
        /// in hand, and the chosen hero's controller picks which card to discard.
        /// </summary>
        protected IEnumerator OnePlayerMayDiscardOneCardToDestroyThisCardResponse(PhaseChangeAction phaseChange)
        {
            if (GameController.AllHeroes.Any((HeroTurnTaker hero) => hero.Hand.Cards.Count() >= 1))
            {
                Log.Debug("1 player may discard 1 card to destroy " + Card.Title + ".");
                //query 1 player and make them discard 1 card, then destroy the card
                List<SelectTurnTakerDecision> selectHero = new List<SelectTurnTakerDecision>();
                IEnumerator selectTurnTakerE = this.SelectHeroTurnTaker(null,
                                                            SelectionType.DiscardCard,
                                                            selectHero,
                                                            true,
                                                            false,
                                                            new LinqTurnTakerCriteria((TurnTaker tt) => tt.IsHero && tt.ToHero().HasCardsInHand, "heroes with cards in hand"),
                                                            null
                                                            );

                if (UseUnityCoroutines)
				{
					yield return this.GameController.StartCoroutine(selectTurnTakerE);
				}
				else
				{
					this.GameController.ExhaustCoroutine(selectTurnTakerE);
                    yield return null;
				}
                // Continues only when some stored decision completed with a turn taker selected. A
                // declined choice leaves the card in play.
                if (selectHero.Where((SelectTurnTakerDecision d) => d.Completed && d.SelectedTurnTaker != null).Count<SelectTurnTakerDecision>() > 0)
                {
                    TurnTaker tt = selectHero.FirstOrDefault<SelectTurnTakerDecision>().SelectedTurnTaker;
                    if (tt.IsHero)
                    {
                        IEnumerator discardE = this.SelectAndDiscardCard(this.GameController.FindHeroTurnTakerController(tt.ToHero()),
                                                false,
                                                null,
                                                null,
                                                SelectionType.DiscardCard,
                                                null,
                                                null);
                        if (UseUnityCoroutines)
                        {
                            yield return this.GameController.StartCoroutine(discardE);
                        }
                        else
                        {
                            this.GameController.ExhaustCoroutine(discardE);
                            yield return null;
                        }
                        // The card is destroyed once the discard coroutine has run. The discard's
                        // outcome is not checked here.
                        IEnumerator destroyE = this.DestroyCard(Card);

                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(destroyE);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(destroyE);
                            yield return null;
                        }
                    }
                }

            }
            else
            {
                // Reached when no hero has a card in hand. The notice goes to players and to the
                // debug log.
                IEnumerator message = GameController.SendMessageAction("No player has enough cards in hand to destroy " + Card.Title,
                                                                   Priority.High, GetCardSource(), new Card[] { Card }, false);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(message);
                }
                else
                {
                    GameController.ExhaustCoroutine(message);
                    yield return null;
                }
                Log.Debug("No player has enough cards in hand to destroy " + Card.Title);
            }
            yield break;
        }

        /// <summary>
        /// Plays the top card of the environment deck through the environment turn taker's
        /// controller. The triggering action is not used.
        /// </summary>
        protected IEnumerator PlayTheTopCardOfTheEnvironmentDeckResponse(GameAction triggerAction)
        {
            Log.Debug(Card.Title + " plays the top card of the environment deck.");
            TurnTakerController ttc = this.GameController.FindEnvironmentTurnTakerController();
            var playCardE = this.PlayTopCardOfDeck(ttc, false);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(playCardE);
            }
            else
            {
                this.GameController.ExhaustCoroutine(playCardE);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Shows a message, then plays the environment card. Creating the play iterator does not
        /// run it: C# iterators start only when enumerated, so the message always comes first.
        /// </summary>
        protected IEnumerator PlayTheTopCardOfTheEnvironmentDeckWithMessageResponse(GameAction triggerAction)
        {
            Log.Debug(Card.Title + " plays the top card of the environment deck...");
            IEnumerator display = SendMessage(Card.Title + " plays the top card of the environment deck...",
                                           Priority.High, null, true);
            IEnumerator play = PlayTheTopCardOfTheEnvironmentDeckResponse(triggerAction);

            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(display);
                yield return this.GameController.StartCoroutine(play);
            }
            else
            {
                this.GameController.ExhaustCoroutine(display);
                this.GameController.ExhaustCoroutine(play);
                yield return null;
            }
        }

        /// <summary>
        /// Asks the decision maker to pick a villain turn taker that is not incapacitated or out of
        /// the game, then plays the top card of that turn taker's deck. If no controller is
        /// selected, nothing is played.
        /// </summary>
        protected IEnumerator PlayTheTopCardOfTheVillainDeckResponse(GameAction triggerAction)
        {
            List<TurnTakerController> storedResults = new List<TurnTakerController>();
            IEnumerator decisionmakeE = this.GameController.FindVillainTurnTakerController(
                                                    this.DecisionMaker
                                                    , SelectionType.PlayTopCardOfVillainDeck
                                                    , storedResults
                                                    , (TurnTaker tt) => !tt.IsIncapacitatedOrOutOfGame
                                                    , this.GetCardSource()
                                                );
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(decisionmakeE);
            }
            else
            {
                this.GameController.ExhaustCoroutine(decisionmakeE);
                yield return null;
            }
            TurnTakerController ttc = this.GetSelectedTurnTakerController(storedResults);
            if(ttc != null)
            {
                var playCardE = this.PlayTopCardOfDeck(ttc, false);
                if (UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(playCardE);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(playCardE);
                    yield return null;
                }
            }
            yield break;
        }

        /// <summary>
        /// Same message-then-play order as the environment version. The villain choice happens
        /// inside the play coroutine, after the message.
        /// </summary>
        protected IEnumerator PlayTheTopCardOfTheVillainDeckWithMessageResponse(GameAction triggerAction)
        {
            IEnumerator display = SendMessage(Card.Title + " plays the top card of the villain deck...",
                                           Priority.High, null, true);
            IEnumerator play = PlayTheTopCardOfTheVillainDeckResponse(triggerAction);

            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(display);
                yield return this.GameController.StartCoroutine(play);
            }
            else
            {
                this.GameController.ExhaustCoroutine(display);
                this.GameController.ExhaustCoroutine(play);
                yield return null;
            }
        }

        /// <summary>
        /// Prevents the action of the phase being entered (ToPhase), not the phase being left.
        /// </summary>
        protected IEnumerator PreventPhaseActionResponse(PhaseChangeAction phaseChange)
        {
            IEnumerator preventE = this.PreventPhaseAction(phaseChange.ToPhase, false);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(preventE);
            }
            else
            {
                GameController.ExhaustCoroutine(preventE);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Applies only when the phase being entered belongs to a hero. That hero's own controller
        /// is asked whether to skip the turn. On yes, this card is destroyed first and only then
        /// does the game skip to the next turn. On no, or on a non-hero phase, nothing happens.
        /// </summary>
        protected IEnumerator SkipTheirTurnToDestroyThisCardResponse(PhaseChangeAction phaseChange)
        {
            if (phaseChange.ToPhase.TurnTaker.IsHero)
            {
                List<YesNoDecision> storedResults = new List<YesNoDecision>();
                HeroTurnTakerController httc = this.GameController.FindHeroTurnTakerController(phaseChange.ToPhase.TurnTaker.ToHero());
                IEnumerator yesNoE = this.MakeYesNoAmountDecision(httc, //always the player themselves skipping their turn
                                                        SelectionType.SkipTurn,
                                                        1, //asking for 1 such yes/no
                                                        false, //it is not required
                                                        false,
                                                        storedResults
                                                        );
                if (UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(yesNoE);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(yesNoE);
                    yield return null;
                }
                if (this.DidPlayerAnswerYes(storedResults))
                {
                    IEnumerator destroyE = this.DestroyCard(Card);
                    if (UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(destroyE);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(destroyE);
                        yield return null;
                    }
                    IEnumerator skipToNextE = this.SkipToNextTurn(null);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(skipToNextE);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(skipToNextE);
                        yield return null;
                    }
                }
            }
            yield break;
        }

        /// <summary>
        /// Destroys this card with the extra true argument that the plain DestroyThisCardResponse
        /// does not pass.
        /// </summary>
        protected IEnumerator YouMayDestroyThisCardResponse(PhaseChangeAction action)
        {
            IEnumerator mayDestroyE = this.DestroyCard(Card, true);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(mayDestroyE);
            }
            else
            {
                GameController.ExhaustCoroutine(mayDestroyE);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Does nothing unless damage was actually dealt. The target that took the damage then
        /// cannot deal damage until this turn taker's next turn starts, or until that target leaves
        /// play, whichever comes first.
        /// </summary>
        protected IEnumerator TargetsDealtDamageCannotDealDamageUntilTheStartOfNextTurnResponse(DealDamageAction dealDamage)
        {
            if (dealDamage.DidDealDamage)
            {
                var status = new CannotDealDamageStatusEffect();
                // SourceCriteria restricts the damage source, so the damaged target loses the
                // ability to deal damage rather than to receive it.
                status.SourceCriteria.IsSpecificCard = dealDamage.Target;
                status.UntilStartOfNextTurn(TurnTaker);
                status.UntilCardLeavesPlay(dealDamage.Target);
                IEnumerator applyE = AddStatusEffect(status, true);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(applyE);
                }
                else
                {
                    GameController.ExhaustCoroutine(applyE);
                    yield return null;
                }
            }
            yield break;
        }

        /// <summary>
        /// Reduces damage dealt by the damaged target by 1 until this turn taker's next turn starts
        /// or the target leaves play. Unlike the cannot-deal response, it does not check
        /// DidDealDamage first.
        /// </summary>
        protected IEnumerator ReduceDamageDealtByThatTargetBy1UntilTheStartOfYourNextTurnResponse(DealDamageAction action)
        {
            ReduceDamageStatusEffect reduce = new ReduceDamageStatusEffect(1);
            reduce.SourceCriteria.IsSpecificCard = action.Target;
            reduce.UntilStartOfNextTurn(TurnTaker);
            reduce.UntilTargetLeavesPlay(action.Target);
            IEnumerator e = AddStatusEffect(reduce, true);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(e);
            }
            else
            {
                GameController.ExhaustCoroutine(e);
                yield return null;
            }
            yield return null;
        }

        /// <summary>
        /// Mirror of the reduce response, using TargetCriteria: damage dealt to the target rises by
        /// 1. For example, a 3-damage hit on it becomes 4 until this turn taker's next turn begins
        /// or the card leaves play.
        /// </summary>
        protected IEnumerator IncreaseDamageDealtToThatTargetBy1UntilTheStartOfYourNextTurnResponse(DealDamageAction action)
        {
            IncreaseDamageStatusEffect increase = new IncreaseDamageStatusEffect(1);
            increase.TargetCriteria.IsSpecificCard = action.Target;
            increase.UntilStartOfNextTurn(TurnTaker);
            increase.UntilCardLeavesPlay(action.Target);
            IEnumerator e = AddStatusEffect(increase, true);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(e);
            }
            else
            {
                GameController.ExhaustCoroutine(e);
                yield return null;
            }
            yield return null;
        }
        /// <summary>
        /// Flips the card handled by CharacterCardController, which is the character card rather
        /// than necessarily this card.
        /// </summary>
        protected IEnumerator FlipThisCharacterCardResponse(GameAction action)
        {
            IEnumerator flipE = this.FlipCard(CharacterCardController);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(flipE);
            }
            else
            {
                this.GameController.ExhaustCoroutine(flipE);
                yield return null;
            }
            yield break;
        }
    }
}
