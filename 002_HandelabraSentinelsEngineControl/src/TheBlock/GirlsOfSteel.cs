/*
 * Defines card controllers whose effects turn on cards flagged IsInmate and IsAgent. Each
 * controller registers its effects in AddTriggers, and some also act in Play. Play or a private
 * response builds an engine coroutine, then either yields it through GameController.StartCoroutine
 * or drains it with ExhaustCoroutine, depending on UseUnityCoroutines. The turn-based triggers
 * fire only on the owning TurnTaker's turn. Several responses first count in-play Inmates through
 * FindCardsWhere to decide which branch to take. The controllers declare no fields of their own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.TheBlock
{
    /// <summary>
    /// When played it destroys every Inmate, then boosts Agent damage by 1 while it stays, and an
    /// end-of-turn check decides whether it removes itself.
    /// </summary>
    public class LockDownCardController : CardController
    {
        public LockDownCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) { }

        #region Game Logic

        public override IEnumerator Play()
        {
            // DestroyCards gets an IsInmate predicate, so every card matching it is a candidate,
            // with DecisionMaker passed as the deciding controller.
            IEnumerator coroutine = DestroyCards(DecisionMaker, (Card c) => c.IsInmate);

            // Either the Unity scheduler runs the coroutine and this yields until it finishes, or
            // ExhaustCoroutine runs it to completion at once and a single null yield ends the
            // method; every response in this file uses the same split.
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);

                yield return null;
            }
        }

        public override void AddTriggers()
        {
            // Only damage whose source is a card that is an Agent qualifies; IsCard is tested
            // first so DamageSource.Card is read only for card sources.
            Func<DealDamageAction, bool> criteria = (DealDamageAction dd) => dd.DamageSource.IsCard && dd.DamageSource.Card.IsAgent;

            AddIncreaseDamageTrigger(criteria, 1);

            AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DestroySelfResponse, TriggerType.PhaseChange);
        }

        private IEnumerator DestroySelfResponse(PhaseChangeAction p)
        {
            // Self-destruction needs at least one Inmate that is in play with game text; with zero
            // such cards this card stays for another turn.
            if (FindCardsWhere((Card c) => c.IsInmate && c.IsInPlayAndHasGameText).Count() > 0)
            {
                IEnumerator coroutine = DestroyCard(Card);

                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);

                    yield return null;
                }
            }
        }

        #endregion

    }

    /// <summary>
    /// Pulls Inmates out of its owner's deck when played and is destroyed at the end of its owner's
    /// turn.
    /// </summary>
    public class PrisonRiotCardController : CardController
    {
        public PrisonRiotCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) { }

        #region Game Logic

        public override IEnumerator Play()
        {
            // Reveals from the owner's deck, puts cards meeting the IsInmate criteria into play
            // and discards the rest; H - 1 is passed as the final count argument, so with H at 4
            // that count is 3.
            IEnumerator coroutine = RevealCards_PutSomeIntoPlay_DiscardRemaining(TurnTaker.Deck, null, new LinqCardCriteria((Card c) => c.IsInmate, "inmate", true), true, null, null, null, false, H - 1);

            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);

                yield return null;
            }
        }

        public override void AddTriggers()
        {
            AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DestroyThisCardResponse, TriggerType.DestroyCard);
        }

        #endregion

    }

    public class TimeCrazedPrisonerCardController : CardController
    {
        public TimeCrazedPrisonerCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // The displayed text mirrors the damage response: the non-Inmate ranked second highest
            // by HP, plus the trash size that sets the damage.
            SpecialStringMaker.ShowHighestHP(2, null, new LinqCardCriteria((Card c) => !c.IsInmate, "non-Inmate", true, false, "target", "targets"));
            SpecialStringMaker.ShowNumberOfCardsAtLocation(TurnTaker.Trash, null, null);
        }

        #region Game Logic

        public override void AddTriggers()
        {
            AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DealDamageResponse, TriggerType.DealDamage);
        }

        private IEnumerator DealDamageResponse(PhaseChangeAction phaseChange)
        {
            // The lambda ignores its card argument and reads the trash count each time it is
            // evaluated, so 5 cards in the owner's trash make the hit 5 Melee and an empty trash
            // makes it 0.
            Func<Card, int?> numeral = (Card card) => TurnTaker.Trash.Cards.Count();

            IEnumerator coroutine = DealDamageToHighestHP(Card, 2, (Card c) => !c.IsInmate, numeral, DamageType.Melee);

            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);

                yield return null;
            }
        }

        #endregion
    }

    /// <summary>
    /// Strengthens Agents in both directions, and at the start of its owner's turn it either
    /// destroys the weakest Inmate or posts a message when none is in play.
    /// </summary>
    public class WardenHoefleCardController : CardController
    {
        public WardenHoefleCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowLowestHP(1, null, new LinqCardCriteria((Card c) => c.IsInmate, "Inmate"));
        }

        #region Game Logic

        public override void AddTriggers()
        {
            Func<DealDamageAction, bool> criteria = (DealDamageAction dd) => dd.DamageSource.IsCard && dd.DamageSource.Card.IsAgent;

            AddIncreaseDamageTrigger(criteria, 1);

            // Agents take 1 less damage, while the trigger above adds 1 to damage that Agent
            // sources deal.
            AddReduceDamageTrigger((Card c) => c.IsAgent, 1);

            AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DestroyInmateResponse, TriggerType.PhaseChange);
        }

        private IEnumerator DestroyInmateResponse(PhaseChangeAction p)
        {
            // This in-play check picks the branch, so an Inmate-free board produces the message
            // below instead of a search.
            if (FindCardsWhere((Card c) => c.IsInmate && c.IsInPlayAndHasGameText).Count() > 0)
            {
                List<Card> storedResults = new List<Card>();

                // FindTargetWithLowestHitPoints fills storedResults, and the list is read only
                // after this coroutine has fully run, which is why the destroy step comes after
                // the yield.
                IEnumerator coroutine = FindTargetWithLowestHitPoints(1, (Card c) => c.IsInmate, storedResults);

                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);

                    yield return null;
                }

                // Guards First against an empty result list, in case the lowest-HP lookup stored
                // no card.
                if (storedResults.Count() > 0)
                {
                    IEnumerator destroyCoroutine = DestroyCard(storedResults.First());

                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(destroyCoroutine);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(destroyCoroutine);

                        yield return null;
                    }
                }

            }

            else
            {
                IEnumerator coroutine = SendMessage("There are no Inmates in play for Warden Hoefle to destroy.");

                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);

                    yield return null;
                }

            }
        }

        #endregion

    }
}
