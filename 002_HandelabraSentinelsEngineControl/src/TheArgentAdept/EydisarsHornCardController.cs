/*
 * Configures an instrument whose power activates a perform ability on a melody card, then an
 * accompany ability on a harmony card. The base class defaults apply to card reuse and early
 * stopping.
 */
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheArgentAdept
{
    public class EydisarsHornCardController : InstrumentCardController
    {
        public EydisarsHornCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        protected override void SetupInstrument()
        {
            this.FirstAbilityKey = "perform";
            this.FirstAbilityCriteria = new LinqCardCriteria((Card c) => c.IsMelody, "melody", true, false, null, null);
            this.SecondAbilityKey = "accompany";
            this.SecondAbilityCriteria = new LinqCardCriteria((Card c) => c.IsHarmony, "harmony", true, false, null, null);
        }
    }
}
