/*
 * Adds Flame Barrier's counter-damage trigger: whenever Ra's character card is the target of
 * damage, 2 fire damage is dealt back, with Ra's character card supplied for the card-returning
 * arguments.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Ra
{
    public class FlameBarrierCardController : CardController
    {
        public FlameBarrierCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            AddCounterDamageTrigger((DealDamageAction dealDamage) => dealDamage.Target == base.CharacterCard, () => base.CharacterCard, () => base.CharacterCard, true, 2, DamageType.Fire, null, true, null);
        }
    }
}
