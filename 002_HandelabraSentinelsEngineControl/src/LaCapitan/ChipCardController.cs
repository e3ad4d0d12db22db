/*
 * Makes this card deal 2 projectile damage to the hero target with the highest HP at both the
 * start and the end of its owner's turn.
 */
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.LaCapitan
{
    public class ChipCardController : CardController
    {
        public ChipCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
			// Displays the hero target that the two triggers would currently hit.
			base.SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 1);
		}

        public override void AddTriggers()
        {
            this.AddDealDamageAtEndOfTurnTrigger(this.TurnTaker, this.Card, (Card c) => c.IsHero, TargetType.HighestHP, 2, DamageType.Projectile, false, false, 1, 1, null, null);
            this.AddDealDamageAtStartOfTurnTrigger(this.TurnTaker, this.Card, (Card c) => c.IsHero, TargetType.HighestHP, 2, DamageType.Projectile, false, false, 1, 1, null, null);
        }
    }
}
