/*
 * Golem card with no play effect whose triggers make it immune to cold damage dealt to it. When it
 * is dealt damage, it deals 1 cold counter-damage, with the !c.IsHero criterion limiting that
 * counter.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.Unity
{
    public class CryoBotCardController : MechanicalGolemCardController
    {
        public CryoBotCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            yield return null;
        }

        public override void AddTriggers()
        {
            // Only cold damage targeting this card is prevented; other damage types reach it and
            // can set off the counter trigger.
            this.AddImmuneToDamageTrigger((DealDamageAction dd) => dd.Target == this.Card && dd.DamageType == DamageType.Cold);
            this.AddCounterDamageTrigger((DealDamageAction dd) => dd.Target == this.Card, () => Card, () => Card, false, 1, DamageType.Cold, (Card c) => !c.IsHero);
        }
    }
}
