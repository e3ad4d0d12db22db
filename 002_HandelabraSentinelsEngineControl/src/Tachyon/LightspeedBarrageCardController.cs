/*
 * Deals melee damage to one chosen target, scaled by how many burst cards are in this hero's
 * trash.
 */
using System;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.Tachyon
{

    public class LightspeedBarrageCardController : DamageBasedOnBurstInTrashCardController
    {
        public LightspeedBarrageCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) { }
        public override IEnumerator Play()
        {
            // damage equals the number of burst cards in this hero's trash
            Func<Card, int?> numeral = ((Card c) => (TurnTaker.Trash.Cards.Where(card => card.IsBurst).Count()));

            // The lambda ignores its card argument and recounts the trash each time it is called.
            // For example, 3 burst cards mean 3 melee damage, and none mean 0.
            IEnumerator dealDamage = SelectTargetAndDealDamage(CharacterCard, numeral, DamageType.Melee);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(dealDamage);
            }
            else
            {
                GameController.ExhaustCoroutine(dealDamage);
                yield return null;
            }
        }
    }
}
