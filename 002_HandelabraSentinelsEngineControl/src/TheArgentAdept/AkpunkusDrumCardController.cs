/*
 * Configures an instrument whose power first activates an accompany ability on a rhythm card, then
 * a perform ability on a melody card. The two descriptions differ, so the base constructor shows
 * both lists.
 */
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheArgentAdept
{
    public class AkpunkusDrumCardController : InstrumentCardController
    {
        public AkpunkusDrumCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        protected override void SetupInstrument()
        {
            this.FirstAbilityKey = "accompany";
            this.FirstAbilityCriteria = new LinqCardCriteria((Card c) => c.IsRhythm, "rhythm", true, false, null, null);
            this.SecondAbilityKey = "perform";
            this.SecondAbilityCriteria = new LinqCardCriteria((Card c) => c.IsMelody, "melody", true, false, null, null);
        }
    }
}
