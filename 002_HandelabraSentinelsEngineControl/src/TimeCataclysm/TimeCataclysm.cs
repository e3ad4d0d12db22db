/*
 * Defines controllers for cards that act mostly through triggers on their owner's turn. Their
 * effects include dealing damage ranked by hit points, drawing, discarding a hand, destroying
 * cards, playing top cards and removing themselves. AddTriggers registers each response. Each
 * response builds one or more engine coroutines and either yields them through
 * GameController.StartCoroutine or exhausts them synchronously, depending on UseUnityCoroutines.
 * Where a later step depends on an earlier one, such as self-destruction after a draw or a hero
 * choice, results go into a stored-results list that is read only after the first coroutine
 * finishes. The controllers declare no fields of their own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.TimeCataclysm
{
    /// <summary>
    /// Takes 1 less damage itself, and at the start of its owner's turn it hits the other target
    /// with the second lowest HP for 3.
    /// </summary>
    public class ChargingTriceratopsCardController : CardController
    {
        public ChargingTriceratopsCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // Triceratops can't be dealt damage by its own effect
            SpecialStringMaker.ShowLowestHP(2, () => 1, new LinqCardCriteria((Card c) => c != Card, "other than Charging Triceratops", false, true, "target", "targets"));
        }

        #region Game Logic

        public override void AddTriggers()
        {
            // The predicate matches only this card, so the reduction protects nothing else.
            AddReduceDamageTrigger((Card c) => c == Card, 1);

            AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DealDamageResponse, TriggerType.DealDamage);
        }

        /// <summary>
        /// Arguments are source this card, rank 2, a filter excluding itself, 3 damage, Melee, and
        /// a final 1 that matches the constructor's displayed count; for example, with other
        /// targets at 2, 5 and 9 HP, the one at 5 is hit.
        /// </summary>
        private IEnumerator DealDamageResponse(PhaseChangeAction phaseChange)
        {
            // Deal the other target with the second lowest HP 3 Melee damage.
            IEnumerator damage = DealDamageToLowestHP(Card, 2, (Card c) => c != Card, 3, DamageType.Melee, false, false, null, 1);

            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(damage);
            }
            else
            {
                base.GameController.ExhaustCoroutine(damage);

                yield return null;
            }
        }

        #endregion

    }

    /// <summary>
    /// At the end of its owner's turn it deals 1 Toxic damage to the targets with the highest HP.
    /// </summary>
    public class GiantMutatedSpecimenCardController : CardController
    {
        public GiantMutatedSpecimenCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // The count lambda defers H - 1 until display time, which matches the final argument
            // the damage response passes.
            SpecialStringMaker.ShowHighestHP(1, () => H - 1, null);
        }

        #region Game Logic

        public override void AddTriggers()
        {
            AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DealDamageResponse, TriggerType.DealDamage);
        }

        private IEnumerator DealDamageResponse(PhaseChangeAction phaseChange)
        {
            // Uses rank 1, an always-true filter, 1 Toxic and H - 1 as the final argument; with H
            // at 4 that argument is 3, and the filter does not exclude this card.
            IEnumerator damage = DealDamageToHighestHP(Card, 1, (Card c) => true, 1, DamageType.Toxic, false, false, null, H - 1);

            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(damage);
            }
            else
            {
                base.GameController.ExhaustCoroutine(damage);

                yield return null;
            }
        }
        #endregion
    }

    /// <summary>
    /// Cuts damage by 1 and drives a draw each start of turn, destroying itself when that draw
    /// yields nothing.
    /// </summary>
    public class AtlanteanThroneRoomCardController : CardController
    {
        public AtlanteanThroneRoomCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) { }

        #region Game Logic

        public override void AddTriggers()
        {
            // The predicate accepts every card, so the 1-point reduction has no card filter.
            AddReduceDamageTrigger((Card dd) => true, 1);

            AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DrawCardResponse, TriggerType.DrawCard);
        }

        private IEnumerator DrawCardResponse(PhaseChangeAction phaseChange)
        {
            //Each hero draws a card. If no hero draws a card, destroy this card.
            List<DrawCardAction> storedResults = new List<DrawCardAction>();
            // storedResults receives the DrawCardAction records so the check below can tell
            // whether anything was drawn.
            IEnumerator coroutine = EachPlayerDrawsACard(null, true, true, storedResults, false);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);

                yield return null;
            }

            // If the collected actions show no card drawn, the room destroys itself; any single
            // successful draw keeps it in play.
            if (!DidDrawCards(storedResults))
            {
                coroutine = DestroyCard(Card);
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
    /// Removal costs a hero's hand at end of turn, and while it stays it damages and strips hero
    /// Ongoings at the start of turn.
    /// </summary>
    public class CrushingHallwayCardController : CardController
    {
        public CrushingHallwayCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) { }

        #region Game Logic

        public override void AddTriggers()
        {
            // Both trigger types are listed because this response may discard and then destroy.
            AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DiscardHandToDestroy, new TriggerType[2]
            {
                TriggerType.DiscardCard,
                TriggerType.DestroyCard
            });
            AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DealDamageAndDestroyCardsResponse, TriggerType.PhaseChange);
        }

        private IEnumerator DiscardHandToDestroy(PhaseChangeAction p)
        {
            //Select a player to discard their hand. If a player was selected, destroy this card.
            List<SelectTurnTakerDecision> storedResultsDecision = new List<SelectTurnTakerDecision>();
            // The hero choice is written into storedResultsDecision so the destroy step can tell
            // whether anyone was picked.
            IEnumerator coroutine = SelectHeroToDiscardTheirHand(DecisionMaker, true, false, false, null, storedResultsDecision, null);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);

                yield return null;
            }
            // Both checks are needed, because the list may be empty or hold a decision whose
            // SelectedTurnTaker is null; in either case the card stays.
            if (storedResultsDecision.Count() > 0 && storedResultsDecision.First().SelectedTurnTaker != null)
            {
                coroutine = DestroyCard(Card);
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

        private IEnumerator DealDamageAndDestroyCardsResponse(PhaseChangeAction p)
        {
            //Deal each target 4 Melee damage, then destroy all hero Ongoing cards.
            IEnumerator coroutine = DealDamage(Card, (Card c) => true, 4, DamageType.Melee);
            // Both coroutines are built up front but run in order, so the 4 Melee to every card
            // matching the always-true predicate resolves before hero Ongoings are destroyed.
            IEnumerator destroyOngoingsCoroutine = DestroyCards(DecisionMaker, (Card c) => c.IsHero && c.IsOngoing);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);

                yield return base.GameController.StartCoroutine(destroyOngoingsCoroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);

                base.GameController.ExhaustCoroutine(destroyOngoingsCoroutine);

                yield return null;
            }
        }

        #endregion

    }

    /// <summary>
    /// Plays the villain deck's top card at the end of its owner's turn, and at the start of turn
    /// has each player draw one card through an inline lambda instead of a named response.
    /// </summary>
    public class MainComputerRoomCardController : CardController
    {
        public MainComputerRoomCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) { }

        #region Game Logic

        public override void AddTriggers()
        {
            AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, PlayTheTopCardOfTheVillainDeckWithMessageResponse, TriggerType.PlayCard);

            AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction p) => EachPlayerDrawsACard(null, true, true, null, true), TriggerType.DrawCard);
        }

        #endregion

    }

    /// <summary>
    /// Damages every target at the end of turn, and at the start of turn it runs three separate
    /// destroy selections.
    /// </summary>
    public class MarsQuakeCardController : CardController
    {
        public MarsQuakeCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) { }

        #region Game Logic

        public override void AddTriggers()
        {
            AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DealDamageResponse, TriggerType.DealDamage);
            AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DestroyCardsResponse, TriggerType.PhaseChange);
        }

        private IEnumerator DealDamageResponse(PhaseChangeAction phaseChange)
        {
            //Deal each target 2 Melee damage.
            IEnumerator coroutine = DealDamage(Card, (Card c) => c.IsTarget, 2, DamageType.Melee);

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

        private IEnumerator DestroyCardsResponse(PhaseChangeAction phaseChange)
        {
            //The player whose turn it is chooses 1 Villain, 1 Hero, and 1 Environment Card and destroys them.
            IEnumerator coroutine = SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria((Card c) => c.IsVillain && c.IsOngoing, "villain ongoing"));
            IEnumerator destroyHeroOngoingCoroutine = SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria((Card c) => c.IsHero && c.IsOngoing, "hero ongoing"));
            IEnumerator destroyEnvironmentCoroutine = SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria((Card c) => c.IsEnvironment, "environment"));
            // The three selections run strictly in sequence, villain Ongoing, then hero Ongoing,
            // then environment, each as its own DecisionMaker choice.
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);

                yield return base.GameController.StartCoroutine(destroyHeroOngoingCoroutine);

                yield return base.GameController.StartCoroutine(destroyEnvironmentCoroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);

                base.GameController.ExhaustCoroutine(destroyHeroOngoingCoroutine);

                base.GameController.ExhaustCoroutine(destroyEnvironmentCoroutine);

                yield return null;
            }
        }

        #endregion

    }

    /// <summary>
    /// At the start of its owner's turn it destroys one chosen card with IsEnvironment; the
    /// criteria do not exclude this card, so whether it can pick itself depends on its own flag.
    /// </summary>
    public class PassingTumbleweedCardController : CardController
    {
        public PassingTumbleweedCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) { }

        #region Game Logic

        public override void AddTriggers()
        {
            AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DestroyCardsResponse, TriggerType.PhaseChange);
        }


        private IEnumerator DestroyCardsResponse(PhaseChangeAction phaseChange)
        {
            //Select and destroy 1 Environment Card.
            IEnumerator coroutine = SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria((Card c) => c.IsEnvironment, "environment"));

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
    /// Plays the environment deck's top card at the end of its owner's turn, and at the start of
    /// that turn it destroys a chosen environment card.
    /// </summary>
    public class RiftInTimeCardController : CardController
    {
        public RiftInTimeCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) { }

        #region Game Logic

        public override void AddTriggers()
        {
            // base.TurnTaker and TurnTaker resolve to the same inherited member here, so both
            // triggers watch the same turn.
            AddEndOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, PlayTheTopCardOfTheEnvironmentDeckResponse, TriggerType.PlayCard);

            AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DestroyCardsResponse, TriggerType.PhaseChange);
        }

        private IEnumerator DestroyCardsResponse(PhaseChangeAction phaseChange)
        {
            //Select and destroy 1 Environment Card.
            IEnumerator coroutine = SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria((Card c) => c.IsEnvironment, "environment"));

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
    /// Deals 1 Melee to every target whenever another card enters play, and destroys itself at the
    /// start of its owner's turn.
    /// </summary>
    public class SurpriseShoppingTripCardController : CardController
    {
        public SurpriseShoppingTripCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) { }

        #region Game Logic

        public override void AddTriggers()
        {
            // The CardEnteringPlay != Card filter keeps this card's own arrival from firing it;
            // with TriggerTiming.After, three other cards entering before its owner's turn cause
            // three separate 1-point hits on each target.
            AddTrigger((CardEntersPlayAction p) => p.CardEnteringPlay != Card, (CardEntersPlayAction p) => DealDamage(Card, (Card c) => c.IsTarget, 1, DamageType.Melee), TriggerType.DealDamage, TriggerTiming.After);

            AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DestroyCardsResponse, TriggerType.PhaseChange);
        }

        private IEnumerator DestroyCardsResponse(PhaseChangeAction phaseChange)
        {
            //Destroy this card.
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

        #endregion

    }


}
