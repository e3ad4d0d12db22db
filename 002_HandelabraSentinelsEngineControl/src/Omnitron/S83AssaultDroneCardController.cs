/*
 * At the end of its owner's turn, has this card itself, not the character card, deal melee damage
 * to the hero target with the highest HP. The amount is counted when the trigger resolves, so
 * drones entering or leaving play before then change it. Playing the card has no immediate effect.
 */
using System.Collections;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Omnitron
{
    public class S83AssaultDroneCardController : CardController
    {
        public S83AssaultDroneCardController(Model.Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 1);
        }

        public override void AddTriggers()
        {
            // At the end of Omnitron's turn, this card deals the hero target with the highest HP 1 melee damage plus 1 for every drone in play.
            base.AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DealDamageResponse, Model.TriggerType.DealDamage);
        }

        public override IEnumerator Play()
        {
            yield return null;
        }

        private IEnumerator DealDamageResponse(PhaseChangeAction phaseChange)
        {
            // Counts every card in play that is a drone and adds 1. If this card is itself a
            // drone, it is counted by the search and again by the + 1. Example: two drones in play
            // give 2 + 1 = 3 damage.
            int amountOfDroneCardsPlusSelf = GameController.FindCardsWhere((Card card) => card.IsInPlay && card.IsDrone, true).Count() + 1;

            IEnumerator coroutine = DealDamageToHighestHP(base.Card, 1, (Card c) => c.IsHero, amountOfDroneCardsPlusSelf, Model.DamageType.Melee);

            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            yield break;
        }

    }
}
