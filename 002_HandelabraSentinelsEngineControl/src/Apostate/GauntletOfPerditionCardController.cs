using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.Apostate
{
    public class GauntletOfPerditionCardController : CardController
    {
        //==============================================================
        // Whenever Carlton Drake deals melee damage, 
        // he deals the target 1 additional infernal damage.
        //==============================================================

        public GauntletOfPerditionCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // Fires after the hit and only if damage landed, so a melee hit reduced to 0 adds no
            // infernal damage. The extra damage is dealt by the character and is
            // infernal, so it cannot retrigger this melee check.
            AddTrigger((DealDamageAction dd) => dd.DidDealDamage && dd.DamageSource.IsSameCard(base.CharacterCard) && dd.DamageType == DamageType.Melee, 
                (DealDamageAction dd) => base.DealDamage(base.CharacterCard, dd.Target, 1, DamageType.Infernal, false, false, false, null, null, null), TriggerType.DealDamage, TriggerTiming.After, ActionDescription.Unspecified, false, true, null, false, null, null);
        }
    }
}
