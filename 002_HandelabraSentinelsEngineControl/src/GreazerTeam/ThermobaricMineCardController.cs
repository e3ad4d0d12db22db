/*
 * Mine card that goes to the play area of the hero with the most cards in play. When it is played
 * it deals 1 fire damage to each hero card there, and it repeats that damage after each other
 * non-one-shot card enters the same play area. DeterminePlayLocation chooses the area before the
 * card lands. Play and the trigger response then read Card.Location.OwnerTurnTaker, so both hit
 * whichever area the mine currently sits in.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.GreazerTeam
{
    public class ThermobaricMineCardController : CardController
    {
        public ThermobaricMineCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
        {
            //for card in play
            SpecialStringMaker.ShowListOfCardsAtLocationOfCard(
                Card, new LinqCardCriteria(c => c.IsTarget, "target", false), null)
                .Condition = () => Card.IsInPlay;
            //for card not in play
            SpecialStringMaker.ShowHeroWithMostCards(false)
                .Condition = () => !Card.IsInPlay;
        }

        //==============================================================
        // goto hero with most cards
        //==============================================================

        public override IEnumerator DeterminePlayLocation(List<MoveCardDestination> destination, bool isPutIntoPlay, List<IDecision> decisionSources, Location overridePlayArea = null, LinqTurnTakerCriteria additionalTurnTakerCriteria = null)
        {
            List<TurnTaker> storedResults = new List<TurnTaker>();

            // Fills storedResults with the hero turn taker that has the most cards in play; only
            // the first entry is used.
            IEnumerator coroutine = FindHeroWithMostCardsInPlay(storedResults);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            // FirstOrDefault gives null when the list is empty.
            TurnTaker target = storedResults.FirstOrDefault();

            // If no hero is found or there is no destination list, nothing is added here.
            if (target != null && destination != null)
            {
                destination.Add(new MoveCardDestination(target.PlayArea, toBottom: false, showMessage: true));
            }

            yield break;
        }

        //==============================================================
        // deal damage on play
        //==============================================================

        public override IEnumerator Play()
        {
            // This is the same damage as the trigger response; for example, with a hero character
            // and one other hero target in the area, each takes 1 fire damage.
            IEnumerator coroutine = DealDamage(Card, (Card c) => c.IsHero && c.Location.IsPlayAreaOf(Card.Location.OwnerTurnTaker), 1, DamageType.Fire);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            yield break;
        }

        //==============================================================
        // deal damage when cards enter play
        //==============================================================

        public override void AddTriggers()
        {
            //damage group when cards enter play, not including self
            //cards are entering play
            AddTrigger((CardEntersPlayAction cp) => 
                cp.CardEnteringPlay != Card &&
                !cp.CardEnteringPlay.IsOneShot &&
                cp.CardEnteringPlay.Location.IsPlayAreaOf(Card.Location.OwnerTurnTaker),
                CardEnterPlayThermoMineResponse,
                TriggerType.DealDamage, TriggerTiming.After);
        }

        /// <summary>
        /// Runs after the entering card is in play. Excluding the mine itself keeps its own arrival
        /// from adding to Play's damage, and one-shot cards are skipped; for example, two equipment
        /// cards entering mean two further rounds of 1 fire damage.
        /// </summary>
        private IEnumerator CardEnterPlayThermoMineResponse(CardEntersPlayAction cp)
        {
            IEnumerator coroutine = DealDamage(Card, (Card c) => c.IsHero && c.Location.IsPlayAreaOf(Card.Location.OwnerTurnTaker), 1, DamageType.Fire);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            yield break;
        }
	}
}
