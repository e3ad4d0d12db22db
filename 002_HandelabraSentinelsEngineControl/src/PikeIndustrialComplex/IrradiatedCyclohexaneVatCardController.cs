/*
 * Passive card whose triggers change every instance of damage to toxic and raise every instance by
 * 1, so a 2 melee hit lands as 3 toxic. Playing it does nothing else.
 */
using System.Collections;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.PikeIndustrialComplex
{
    public class IrradiatedCyclohexaneVatCardController : CardController
    {
        public IrradiatedCyclohexaneVatCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            yield return null;
        }

        public override void AddTriggers()
        {
            //All damage is [toxic]
            AddChangeDamageTypeTrigger((DealDamageAction dd) => true, DamageType.Toxic);

            //All damage is increased by 1.
            AddIncreaseDamageTrigger((DealDamageAction dd) => true, 1);
        }
    }
}
