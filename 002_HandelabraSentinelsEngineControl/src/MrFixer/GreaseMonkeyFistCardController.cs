/*
 * Lets the player choose the damage type of each hit from the character card and increases those
 * hits by 1.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.MrFixer
{
    public class GreaseMonkeyFistCardController : StyleCardController
    {
        public GreaseMonkeyFistCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            AllowFastCoroutinesDuringPretend = false;
        }

        public override void AddTriggers()
        {
            // The choice is made for each damage action from the character card, using
            // SelectDamageTypeForDealDamageAction.
            AddTrigger(new ChangeDamageTypeTrigger(GameController, (DealDamageAction dd) => dd.DamageSource.IsSameCard(CharacterCard), SelectDamageTypeForDealDamageAction, new TriggerType[1]
            {
            TriggerType.ChangeDamageType
            }, null, GetCardSource()));
            // This +1 applies to the same hits, separately from the type change.
            AddIncreaseDamageTrigger((DealDamageAction dd) => dd.DamageSource.IsSameCard(CharacterCard), 1);
        }
    }
}
