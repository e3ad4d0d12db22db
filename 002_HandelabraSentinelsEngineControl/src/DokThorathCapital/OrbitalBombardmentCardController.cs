/*
 * At the start of its owner's turn, this card deals 4 energy damage to every non-Thorathian
 * target. Next it destroys the card found under the identifier "RebelHeadquarters" when that card
 * is in play with game text. Last, it destroys itself. The steps run strictly in this order, each
 * finishing before the next begins. The damage therefore resolves while this card and the
 * headquarters are both still in play.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.DokThorathCapital
{
    public class OrbitalBombardmentCardController : CardController
    {
        public OrbitalBombardmentCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {

        }

        public override void AddTriggers()
        {
            AddStartOfTurnTrigger(tt => tt == base.TurnTaker, DealDamageAndDestroyResponse, TriggerType.DealDamage);
        }

        private IEnumerator DealDamageAndDestroyResponse(PhaseChangeAction phaseChange)
        {
            //Deal 4 damage to all non-thorathian cards.
            IEnumerator coroutine = base.DealDamage(Card, c => !c.IsThorathian, 4, DamageType.Energy);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            //Destroy the Rebellion Headquarters if it's in play.
            Card headQuarters = base.FindCard("RebelHeadquarters");
            // The null check covers a game in which that card was never found.
            // IsInPlayAndHasGameText skips it when it is out of play or has no active game text.
            if (headQuarters != null && headQuarters.IsInPlayAndHasGameText)
            {
                coroutine = DestroyCard(headQuarters);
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

            //Then, destroy this card.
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

            yield break;
        }
    }
}
