using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Kismet
{
    // This card is played next to the hero target with the highest HP.
    // Damage dealt to the card next to this card is increased by 1.
    public class GlassJawCardController : CardController
    {

        /// <summary>
        /// Card that sits next to the hero target with the highest HP and adds 1 to damage dealt to
        /// that target.
        /// </summary>
        public GlassJawCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            //Show the hero target with highest HP
            base.SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 1);
        }


        // Return a list of MoveCardDestinations indicating where to put this card into play.

        public override IEnumerator DeterminePlayLocation(List<MoveCardDestination> destination, bool isPutIntoPlay, List<IDecision> decisionSources, Location overridePlayArea = null, LinqTurnTakerCriteria additionalTurnTakerCriteria = null)
        {

            var storedResults = new List<Card>();
            // Looks for a single hero target with the highest HP. When an override play area is
            // given, only targets inside it count.
            IEnumerator coroutine = FindTargetWithHighestHitPoints(
                1,
                (Card c) => c.IsHero && 
                (overridePlayArea == null || c.IsAtLocationRecursive(overridePlayArea)),
                storedResults,
                null,
                false,
                null);

            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            Card target = storedResults.FirstOrDefault();
            // With no hero target found, nothing is added to the destination list and this card
            // gets no location next to a hero.
            if (target != null && destination != null)
            {
                destination.Add(new MoveCardDestination(target.NextToLocation));
            }
            yield break;
        }
  


        public override void AddTriggers()
        {

            // Damage dealt to the card
            // next to this card is increased by 1.
            AddIncreaseDamageTrigger((DealDamageAction dd) => IsThisCardNextToCard(dd.Target), 1);




        }


    }
}
