/*
 * After the character card damages a target that stays in play, damage to that target becomes
 * irreducible.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.MrFixer
{
    public class RivetingCraneCardController : StyleCardController
    {
        public RivetingCraneCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // The status effect ends at the start phase of this card owner's turn.
            this.AddTrigger<DealDamageAction>((DealDamageAction dd) => dd.DamageSource.IsSameCard(CharacterCard) && dd.DidDealDamage && dd.Target.IsInPlay, (DealDamageAction dd) => this.AddMakeDamageIrreducibleStatusEffect(dd.Target, base.TurnTaker, Phase.Start), TriggerType.MakeDamageIrreducible, TriggerTiming.After);
        }
    }
}
