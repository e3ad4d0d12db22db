using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels;

namespace Handelabra.Sentinels.Engine.Controller.AkashBhuta
{
    public class ArborealPhalangesCardController : CardController
    {
        public ArborealPhalangesCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowNonVillainTargetWithHighestHP();
        }

        public override void AddTriggers()
        {
            //At the end of the villain turn, this card deals the non-Villain target with the highest HP {H - 1} Melee damage.
            AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, (PhaseChangeAction p) => this.DealDamageToHighestHP(this.Card, 1, (Card c) => !c.IsVillain, H - 1, DamageType.Melee, false, false, null, 1), TriggerType.DealDamage);
            //When this card is destroyed, Akash Bhuta deals himself 12 Energy damage.
            AddWhenDestroyedTrigger((DestroyCardAction p) => this.DealDamage(this.CharacterCard, this.CharacterCard, 12, DamageType.Energy), TriggerType.DealDamage);
        }
    }


    public class DisruptTheFieldCardController : CardController
    {
        public DisruptTheFieldCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {

        }

        public override IEnumerator Play()
        {
            //Destroy all Environment cards. The villain team then plays the top card of their deck. The environment then plays the top card of its deck.
            IEnumerator destroy = this.DestroyCards(DecisionMaker, (Card c) => c.IsEnvironment);
            // All three coroutines are made up front but run in order: destruction finishes before
            // either deck plays.
            IEnumerator playV = this.PlayTopCardOfDeck(TurnTakerController, false);
            IEnumerator playE = this.PlayTopCardOfDeck(this.GameController.FindEnvironmentTurnTakerController(), false);

            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(destroy);
                yield return GameController.StartCoroutine(playV);
                yield return GameController.StartCoroutine(playE);
            }
            else
            {
                GameController.ExhaustCoroutine(destroy);
                GameController.ExhaustCoroutine(playV);
                GameController.ExhaustCoroutine(playE);
                yield return null;
            }
        }
    }
}
