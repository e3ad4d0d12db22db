/*
 * Golem card with no play effect that, while its trigger is active, increases by 1 the damage
 * dealt by this hero's character card or by any mechanical golem card, including itself.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.Unity
{
    public class ChampionBotCardController : MechanicalGolemCardController
    {
        public ChampionBotCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            yield return null;
        }

        public override void AddTriggers()
        {
            // For example, 2 damage from a golem becomes 3, and 3 from the character card becomes
            // 4.
            AddIncreaseDamageTrigger((dd) => dd.DamageSource.IsSameCard(CharacterCard) || (dd.DamageSource.IsCard && dd.DamageSource.Card.IsMechanicalGolem), 1);
        }
    }
}
