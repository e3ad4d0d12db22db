/*
 * Configures an instrument whose power activates two perform abilities on melody cards, which must
 * be different cards. The power may stop after one activation or none.
 */
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheArgentAdept
{
    public class DrakesPipesCardController : InstrumentCardController
    {
        public DrakesPipesCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        protected override void SetupInstrument()
        {
            this.FirstAbilityKey = "perform";
            this.FirstAbilityCriteria = new LinqCardCriteria((Card c) => c.IsMelody, "melody", true, false, null, null);
            this.SecondAbilityKey = "perform";
            this.SecondAbilityCriteria = new LinqCardCriteria((Card c) => c.IsMelody, "other melody", true, false, null, null);
            // False makes the base class exclude the first chosen card from the second choice.
            this.AllowSameCardTwice = false;
            // True lets the power end early when no first decision is made.
            this.AllowLessThanTwoActivations = true;
        }
    }
}
