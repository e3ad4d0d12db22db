using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.Tachyon
{
    public class HypersonicAssaultCardController : CardController
    {
        public HypersonicAssaultCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {

        }

        public override IEnumerator Play()
        {
            //1 Sonic damage to each non-hero target. Each target dealt damage by this card cannot deal damage until the start of your next turn.
            IEnumerator dealDamageE = DealDamage(this.CharacterCard, (Card card) => !card.IsHero, 1, DamageType.Sonic,
                false, false, null, null, new Func<DealDamageAction, IEnumerator>(TargetsDealtDamageCannotDealDamageUntilTheStartOfNextTurnResponse));
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(dealDamageE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(dealDamageE);
                yield return null;
            }
            yield break;
        }
    }
}
