/*
 * One-shot card in two steps. First the hero picks an ongoing or environment card to destroy. Then
 * the character card deals 1 radiant damage to each of up to 3 chosen targets.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Fanatic
{
    public class ConsecratedGroundCardController : CardController
    {
        public ConsecratedGroundCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            // The criteria checks only IsOngoing or IsEnvironment and not the owner, so ongoing
            // cards of any owner can be chosen, heroes' included.
            IEnumerator destroyE = this.SelectAndDestroyCard(HeroTurnTakerController, new LinqCardCriteria((Card c) => c.IsOngoing || c.IsEnvironment, "ongoing or environment"), false);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(destroyE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(destroyE);
                yield return null;
            }
            // "Fanatic deals up to 3 targets 1 radiant damage."
            IEnumerator damageE = SelectTargetsAndDealDamage(this.CharacterCard, 1, DamageType.Radiant, 3, false, 0, false, false, false);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(damageE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(damageE);
                yield return null;
            }
            yield break;
        }

    }
}
