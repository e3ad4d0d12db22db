/*
 * Configures an instrument whose power activates a perform ability and then an accompany ability,
 * each on a harmony card. Both filters share a description, so the base constructor shows one
 * list, and the same card may be used twice.
 */
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheArgentAdept
{
    public class MusaragnisHarpCardController : InstrumentCardController
    {
        public MusaragnisHarpCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        protected override void SetupInstrument()
        {
            this.FirstAbilityKey = "perform";
            this.FirstAbilityCriteria = new LinqCardCriteria((Card c) => c.IsHarmony, "harmony", true, false, null, null);
            this.SecondAbilityKey = "accompany";
            this.SecondAbilityCriteria = new LinqCardCriteria((Card c) => c.IsHarmony, "harmony", true, false, null, null);
        }
    }
}
