using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.LaCapitan
{
    /// <summary>
    /// Crew that hits the highest HP hero target and heals when heroes play cards.
    /// </summary>
    public class TrueshotCardController : CardController
    {
        public TrueshotCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 1);
        }

        public override void AddTriggers()
        {
            // At the end of your turn, deal 1 hero target with the highest HP H-1 projectile damage.
            base.AddDealDamageAtEndOfTurnTrigger(base.TurnTaker, base.Card, (Card c) => c.IsHero, TargetType.HighestHP, this.H - 1, DamageType.Projectile, false, false, 1, 1, null, null);

            // When a hero card is played, this card gains H-1 HP.
            AddTrigger<CardEntersPlayAction>((CardEntersPlayAction p) => p.CardEnteringPlay.IsHero && !p.IsPutIntoPlay, (CardEntersPlayAction p) => this.GainHP(this.Card, H-1), TriggerType.GainHP, TriggerTiming.After);
        }
    }
}
