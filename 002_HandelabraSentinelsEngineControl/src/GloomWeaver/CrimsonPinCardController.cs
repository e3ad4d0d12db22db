/*
 * Places this card next to the hero character card with the highest HP, then at the end of that
 * hero's turn has the villain character card deal it toxic damage. DeterminePlayLocation picks the
 * destination before the card lands. AddTriggers reads the owner of the card's current location,
 * so it relies on the card already sitting next to that hero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.GloomWeaver
{
    public class CrimsonPinCardController : CardController
    {
        public CrimsonPinCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // Shows players the single hero character card with the highest HP, which is the card
            // this one will be placed next to.
            SpecialStringMaker.ShowHeroCharacterCardWithHighestHP(1, 1);
        }

        public override IEnumerator DeterminePlayLocation(List<MoveCardDestination> destination, bool isPutIntoPlay, List<IDecision> decisionSources, Location overridePlayArea = null, LinqTurnTakerCriteria additionalTurnTakerCriteria = null)
        {
            List<Card> storedResults = new List<Card>();

            // The search writes its pick into storedResults; only hero character cards qualify,
            // and the first argument asks for one.
            IEnumerator findE = FindTargetWithHighestHitPoints(1, (Card c) => c.IsHeroCharacterCard, storedResults);

            // Under Unity the search runs as an engine coroutine; otherwise it is run to
            // completion at once and a null is yielded so the caller still steps once.
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(findE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(findE);

                yield return null;
            }

            // If no hero character card was found, or no destination list was given, nothing is
            // added and no play location is set.
            if (storedResults.Count() > 0 && destination != null)
            {
                destination.Add(new MoveCardDestination(storedResults.First().NextToLocation, false, false, false));
            }
        }

        public override void AddTriggers()
        {
            // The hero is captured once, when triggers are added, from the owner of the location
            // the card is next to.
            TurnTaker hero = Card.Location.OwnerTurnTaker;
            // Damage is H - 2, so with 4 heroes it is 2, and with 2 heroes it is 0.
            AddEndOfTurnTrigger((TurnTaker tt) => tt == hero, p => DealDamage(CharacterCard, GetCardThisCardIsNextTo(), (H - 2), DamageType.Toxic, true), TriggerType.DealDamage);
        }
    }
}
