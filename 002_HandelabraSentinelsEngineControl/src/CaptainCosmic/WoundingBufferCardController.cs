/*
 * A construct placed next to an active hero character card.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.CaptainCosmic
{
    public class WoundingBufferCardController : ConstructCardController
    {
        public WoundingBufferCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController, new LinqCardCriteria(c => c.IsHeroCharacterCard && !c.IsIncapacitatedOrOutOfGame, "hero character", false))
        {
        }

        public override void AddTriggers()
        {
            // When that card is dealt damage by a source that is itself a target, this trigger
            // answers with 2 Energy counter-damage, so sources that are not targets never cause a
            // counter-hit.
            AddCounterDamageTrigger((DealDamageAction dd) => dd.Target == GetCardThisCardIsNextTo() && dd.DamageSource.IsTarget, () => GetCardThisCardIsNextTo(), () => Card, true, 2, DamageType.Energy, null, true);
        }
    }
}
