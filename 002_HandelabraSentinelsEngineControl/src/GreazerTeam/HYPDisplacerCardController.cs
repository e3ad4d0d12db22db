/*
 * Card that, when played, goes to the play area of the player whose hero character card has the
 * highest HP. At the start of that play area owner's turn it deals 1 sonic and then 1 energy
 * damage to each card matched in that area. DeterminePlayLocation picks the destination before the
 * card lands. AddTriggers keys off the card's current location, so the damage follows whichever
 * play area the card is in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.GreazerTeam
{
    public class HYPDisplacerCardController : CardController
    {

        //==============================================================
        // dead control
        //==============================================================

        public HYPDisplacerCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            //for card in play
            SpecialStringMaker.ShowListOfCardsAtLocationOfCard(
                Card, new LinqCardCriteria(c => c.IsTarget, "target", false), null)
                .Condition = () => Card.IsInPlay;
            //for card not in play
            SpecialStringMaker.ShowHeroCharacterCardWithHighestHP(1,1)
                .Condition = () => !Card.IsInPlay;
        }

        //==============================================================
        // change destination of play
        //==============================================================

        public override IEnumerator DeterminePlayLocation(List<MoveCardDestination> destination, bool isPutIntoPlay, List<IDecision> decisionSources, Location overridePlayArea = null, LinqTurnTakerCriteria additionalTurnTakerCriteria = null)
        {
            List<Card> storedResults = new List<Card>();

            // Looks at hero character cards only and writes the single winner into storedResults;
            // for example, with heroes at 26 and 31 HP, the 31-HP card is kept.
            IEnumerator coroutine = FindTargetWithHighestHitPoints(1, (Card c) => c.IsHeroCharacterCard, storedResults);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            // storedResults stays empty if no hero character card is found, so target is null and
            // no destination is added.
            Card target = storedResults.FirstOrDefault();

            if (target != null && destination != null)
            {
                // The owner of the winning hero character card decides the play area, not the card
                // itself.
                destination.Add(new MoveCardDestination(target.Owner.PlayArea, toBottom: false, showMessage: true));
            }

            yield break;
        }

        //==============================================================
        // deal damage at start of turn
        //==============================================================

        public override void AddTriggers()
        {
            // Card.Location.OwnerTurnTaker is read every time the trigger is checked, so if the
            // card moves to another play area the trigger follows it.
            AddStartOfTurnTrigger((TurnTaker tt) => tt == Card.Location.OwnerTurnTaker, DealDamageToCardsInPlayAreaResponse, TriggerType.DealDamage);
        }

        private IEnumerator DealDamageToCardsInPlayAreaResponse(PhaseChangeAction p)
        {
            //make copies of damage actions to use
            List<DealDamageAction> dealDamageInfo = new List<DealDamageAction>();
            // These are template actions with no target. DealMultipleInstancesOfDamage applies
            // each one, sonic first and then energy, to every card picked by the criteria below.
            dealDamageInfo.Add(new DealDamageAction(GetCardSource(), new DamageSource(this.GameController, Card), null, 1, DamageType.Sonic));
            dealDamageInfo.Add(new DealDamageAction(GetCardSource(), new DamageSource(this.GameController, Card), null, 1, DamageType.Energy));

            //make card criteria
            Func<Card, bool> isInMyPlayArea = (Card c) => c.Location.IsPlayAreaOf(Card.Location.OwnerTurnTaker);

            IEnumerator coroutine = DealMultipleInstancesOfDamage(dealDamageInfo, isInMyPlayArea);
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
