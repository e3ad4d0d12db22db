/*
 * While in play, stops non-hero targets from dealing damage and stops this card's owner from using
 * powers or drawing cards. It destroys itself at the start of its owner's turn, so the effects
 * last until then.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.MrFixer
{
    public class GreaseGunCardController : CardController
    {
        public GreaseGunCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            this.AddCannotDealDamageTrigger((Card c) => !c.IsHero && c.IsTarget);
            this.CannotUsePowers((TurnTakerController ttc) => ttc != null && ttc == this.TurnTakerController);
            this.CannotDrawCards((TurnTakerController httc) => httc != null && httc == this.HeroTurnTakerController);
            // The self-destruction is the only thing that ends the restrictions above.
            this.AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, this.DestroyThisCardResponse, TriggerType.DestroyCard);
        }
    }
}
