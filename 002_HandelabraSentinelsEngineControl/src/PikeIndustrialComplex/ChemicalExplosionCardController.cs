/*
 * Playing this card destroys the cards that satisfy IsVat. It then has this card deal toxic damage
 * to cards under a criterion that accepts any card. The amount is the number destroyed plus 3, so
 * destroying two vats gives 5 damage each and destroying none still gives 3. At the end of its own
 * turn taker's turn the card destroys itself.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.PikeIndustrialComplex
{
    public class ChemicalExplosionCardController : CardController
    {
        public ChemicalExplosionCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {

        }

        public override IEnumerator Play()
        {
            //Destroy vats
            IEnumerator coroutine = DestroyCardsAndDoActionBasedOnNumberOfCardsDestroyed(DecisionMaker, new LinqCardCriteria((Card c) => c.IsVat), (int X) => DealDamage(Card, (Card c) => true, X + 3, DamageType.Toxic), true);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            yield return null;
        }

        public override void AddTriggers()
        {
            AddEndOfTurnTrigger((tt) => tt == TurnTaker, DestroyThisCardResponse, Model.TriggerType.DestroyCard);
        }
    }
}
