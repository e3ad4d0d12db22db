/*
 * A one-shot play first has the hero's controller destroy ongoing cards. The character card then
 * deals cold damage to the cards that are not heroes, equal to how many were destroyed. The order
 * matters, because the damage amount is read from the destroy results.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.AbsoluteZero
{
    public class FueledFreezeCardController : CardController
    {
        public FueledFreezeCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {

        }

        public override IEnumerator Play()
        {
            // SelectAndDestroyCards fills this list with the destroy actions, so the count can
            // only be read once the selection has finished.
            List<DestroyCardAction> destroyResults = new List<DestroyCardAction>();
            IEnumerator destroyE = this.SelectAndDestroyCards(this.HeroTurnTakerController, new LinqCardCriteria((Card c) => c.IsOngoing, "ongoing"), new int?(3), false, new int?(0), null, destroyResults, null);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(destroyE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(destroyE);
                yield return null;
            }

            // Counts the destroys recorded in destroyResults. Two ongoing cards destroyed give 2
            // cold damage; with none destroyed the amount is 0.
            int destroyedCount = base.GetNumberOfCardsDestroyed(destroyResults);

            IEnumerator e = this.DealDamage(this.CharacterCard, (Card card) => !card.IsHero, destroyedCount, DamageType.Cold, false, false);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(e);
            }
            else
            {
                base.GameController.ExhaustCoroutine(e);
                yield return null;
            }
            yield break;
        }
    }
}
