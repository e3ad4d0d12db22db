/*
 * After this turn taker's character card deals damage to a hero character card, the hero turn
 * taker that owns the damaged card selects and discards a card.
 */
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.BaronBladeTeam
{
    public class DisplacingTeleporterCardController : CardController
    {
        public DisplacingTeleporterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // The source must be CharacterCard, not this card. DidDealDamage is also required, so
            // an attempt that dealt no damage does not force a discard. The After timing runs the
            // discard once the damage has resolved.
            base.AddTrigger<DealDamageAction>(
                (DealDamageAction dd) => dd.DamageSource.IsSameCard(this.CharacterCard) && dd.DidDealDamage && dd.Target.IsHero && dd.Target.IsCharacter, 
                (DealDamageAction dd) => this.SelectAndDiscardCard(this.FindHeroTurnTakerController(dd.Target.Owner.ToHero()), false, null, null, SelectionType.DiscardCard, null, null),
                TriggerType.DiscardCard, 
                TriggerTiming.After);
        }
    }
}
