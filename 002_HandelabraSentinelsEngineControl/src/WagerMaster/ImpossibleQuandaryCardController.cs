/*
 * When played, each hero target deals itself psychic damage equal to the number of face-up
 * condition cards in play. After that, FlipFaceDownVillainCard runs.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.WagerMaster
{
    public class ImpossibleQuandaryCardController : WagerCardController
    {
        public ImpossibleQuandaryCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            // The amount lambda counts face-up conditions when it is evaluated for each target,
            // not once up front. With two such conditions every hero target deals itself 2, and
            // with none the amount is 0.
            IEnumerator damage = this.DealDamageToSelf((Card c) => c.IsHero, (Card target) => this.GameController.FindCardsWhere((Card c) => c.IsInPlayAndHasGameText && !c.IsFlipped && c.IsCondition, true).Count(), DamageType.Psychic);
            IEnumerator flip = this.FlipFaceDownVillainCard();

            // Both coroutines are built first but run strictly in order, so the damage fully
            // resolves before FlipFaceDownVillainCard starts.
            if (this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(damage);
                yield return this.GameController.StartCoroutine(flip);
            }
            else
            {
                this.GameController.ExhaustCoroutine(damage);
                this.GameController.ExhaustCoroutine(flip);
                yield return null;
            }
            yield break;
        }
    }
}
