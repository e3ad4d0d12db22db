/*
 * Changes damage from the character card to projectile and destroys any target it leaves at 1 or 2
 * HP.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.MrFixer
{
    public class TireIronCardController : ToolCardController
    {
        public TireIronCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            AddChangeDamageTypeTrigger((DealDamageAction dd) => dd.DamageSource.IsSameCard(CharacterCard), DamageType.Projectile);
            // In preview mode only, this shows the destruction ahead of time. A 5 HP target taking
            // 3 would be left at 2, so it qualifies; taking 5 would leave 0, which is already
            // lethal.
            AddTrigger<DealDamageAction>((DealDamageAction dd) => GameController.PreviewMode && dd.DamageSource.IsSameCard(CharacterCard) && dd.Target.HitPoints.HasValue && dd.Target.HitPoints.Value - dd.Amount <= 2 && dd.Target.HitPoints.Value - dd.Amount > 0, (DealDamageAction dd) => DestroyCard(dd.Target), TriggerType.DestroyCard, TriggerTiming.Before);
            // The real check runs after the hit. A 4 HP target hit for 2 is left at 2 and is
            // destroyed, unless it is already about to be destroyed.
            AddTrigger<DealDamageAction>((DealDamageAction dd) => dd.DamageSource.IsSameCard(CharacterCard) && dd.DidDealDamage && dd.Target.HitPoints.HasValue && dd.Target.HitPoints.Value <= 2 && !WillBeDestroyed(dd.Target), (DealDamageAction dd) => DestroyCard(dd.Target, false, null, Card.Title + " destroys " + dd.Target.Title + "!"), TriggerType.DestroyCard, TriggerTiming.After);
        }
    }
}
