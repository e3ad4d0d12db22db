using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.KaargraWarfang
{
    /// <summary>
    /// Minion that hits the strongest hero and converts environment cards into favour tokens.
    /// </summary>
    public class OrrimHivemindedCardController : BloodswornCardController
    {

        public OrrimHivemindedCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // Show the HERO target with the highest HP
            SpecialStringMaker.ShowHeroTargetWithHighestHP();
            // Show number of Environment cards in play
            SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria(c => c.IsEnvironment, "environment"));
        }

        public override void AddTriggers()
        {
            // At the end of your turn, this card deals the HERO target with the highest HP H-1 melee damage.
            // Then add tokens to {BloodswornPool} equal to the number of Environment cards in play.
            AddEndOfTurnTrigger(
                (TurnTaker tt) => tt == TurnTaker,
                (PhaseChangeAction p) => DealDamageAndIncreaseTokensResponse(p),
                new TriggerType[] { TriggerType.DealDamage, TriggerType.AddTokensToPool });
        }

        private IEnumerator DealDamageAndIncreaseTokensResponse(PhaseChangeAction p)
        {
            // Deal damage to highest HP hero
            IEnumerator coroutine = DealDamageToHighestHP(Card, 1, (Card c) => c.IsHero, H - 1, DamageType.Melee);
            if (base.UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
            }

            // Add a token for each environment card in play
            int environments = FindCardsWhere((Card c) => c.IsInPlay && c.IsEnvironment).Count();
            // With no environment cards, a message is shown instead of adding zero tokens.
            if (environments > 0)
            {
                coroutine = AddTokensToPool(BloodswornFavorPool, environments);
            }
            else
            {
                coroutine = SendMessage("There are no environment cards in play, so no tokens are added to " + BloodswornFavorPool.Name + ".", Priority.Low, null, true);
            }
            if (base.UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
            }
        }
    }
}
