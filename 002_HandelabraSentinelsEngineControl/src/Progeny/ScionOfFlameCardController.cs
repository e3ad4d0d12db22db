/*
 * Scion that deals fire damage on entry and has no extra play step. While it is in play, damage
 * dealt by the villain character card is increased by 1.
 */
using System.Collections;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.Progeny
{
    public class ScionOfFlameCardController : ProgenyScionCardController
    {
        public ScionOfFlameCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            this.DamageType = DamageType.Fire;
        }

        /// <summary>
        /// Nothing happens before the shared damage step.
        /// </summary>
        public override IEnumerator ProgenyScionPlay()
        {
            yield return null;
        }

        public override void AddTriggers()
        {
            this.AddIncreaseDamageTrigger((DealDamageAction dd) => dd.DamageSource.IsSameCard(this.CharacterCard), 1);
        }

    }
}
