/*
 * A card that places itself in the play area of the hero with the most cards in hand. When played,
 * it deals 1 lightning damage to each hero card in that play area. While in play, it reduces by 1
 * the damage that targets in that same play area deal to the villain character card.
 * DeterminePlayLocation runs first to fix where the card goes, so Play and the trigger both
 * compare against Card.Location as set by that choice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.GreazerTeam
{
    public class ElectroshacklesCardController : CardController
    {
        public ElectroshacklesCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // Only one of the two texts is active at a time: the target list while the card is in
            // play, and the hero it would go to while it is not.
            base.SpecialStringMaker.ShowListOfCardsAtLocationOfCard(Card, new LinqCardCriteria((Card c) => c.IsTarget, "target", false, false, null, null), null).Condition = () => Card.IsInPlay;
            base.SpecialStringMaker.ShowHeroWithMostCards(true, null, null).Condition = () => !Card.IsInPlay;
        }

        public override IEnumerator DeterminePlayLocation(List<MoveCardDestination> destination, bool isPutIntoPlay, List<IDecision> decisionSources, Location overridePlayArea = null, LinqTurnTakerCriteria additionalTurnTakerCriteria = null)
        {
            List<TurnTaker> storedResults = new List<TurnTaker>();
            // Asks for exactly one hero; the coroutine cannot return a value, so the result
            // arrives through storedResults.
            IEnumerator coroutine = FindHeroWithMostCardsInHand(storedResults, 1, 1, null);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            TurnTaker card = storedResults.FirstOrDefault<TurnTaker>();

            // If no hero is found or the caller gave no list, nothing is added and no destination
            // is proposed.
            if (card != null && destination != null)
            {
                destination.Add(new MoveCardDestination(card.PlayArea, false, true, false));
            }
            yield break;
        }
        public override IEnumerator Play()
        {
            // Comparing HighestRecursiveLocation matches hero cards nested in another card's
            // location within the same play area, not only those lying directly in it.
            IEnumerator coroutine = DealDamage(Card, (Card c) => c.IsHero && c.Location.HighestRecursiveLocation == Card.Location.HighestRecursiveLocation, 1, DamageType.Lightning);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
        }
        public override void AddTriggers()
        {
            // The source must be a target whose top-level location equals this card's, and the
            // reduction of 1 applies only when the damaged card is this turn taker's character
            // card.
            AddReduceDamageTrigger((DealDamageAction dd) => dd != null && dd.DamageSource.Card != null && dd.DamageSource.IsTarget && dd.DamageSource.Card.Location.HighestRecursiveLocation == Card.Location.HighestRecursiveLocation, new int?(1), (Func<DealDamageAction, int>)null, (Card c) => c == CharacterCard);
        }
    }
}
