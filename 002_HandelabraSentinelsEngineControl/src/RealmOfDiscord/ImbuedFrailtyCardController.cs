/*
 * While this card is in play, every damage action is increased by 1, because the criteria accept
 * every DealDamageAction. For example, 3 damage becomes 4.
 */
using Handelabra.Sentinels.Engine.Model;
using System;
using Handelabra;
using Handelabra.Sentinels.Engine;


namespace Handelabra.Sentinels.Engine.Controller.RealmOfDiscord
{
    public class ImbuedFrailtyCardController : DistortionCardController
    {
        public ImbuedFrailtyCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            Func<DealDamageAction, bool> anyDamage = (DealDamageAction dd) => true;
            // No source, target or damage type filter is applied.
            this.AddIncreaseDamageTrigger(anyDamage, 1, null, null);
        }
    }
}
