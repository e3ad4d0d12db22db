/*
 * Configures an instrument whose power activates a perform ability on a rhythm card, then an
 * accompany ability on a rhythm or harmony card, so one rhythm card may serve both. The two
 * descriptions differ, so both lists are shown.
 */
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheArgentAdept
{
    public class XusBellCardController : InstrumentCardController
    {
        public XusBellCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        protected override void SetupInstrument()
        {
            this.FirstAbilityKey = "perform";
            this.FirstAbilityCriteria = new LinqCardCriteria((Card c) => c.IsRhythm, "rhythm cards", true, false, null, null);
            this.SecondAbilityKey = "accompany";
            this.SecondAbilityCriteria = new LinqCardCriteria((Card c) => c.IsRhythm || c.IsHarmony, "rhythm or harmony cards", true, false, null, null);
        }
    }
}
