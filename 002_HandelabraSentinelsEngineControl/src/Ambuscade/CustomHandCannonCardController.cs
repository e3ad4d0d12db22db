using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Ambuscade
{
    public class CustomHandCannonCardController : CardController
    {
        public CustomHandCannonCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // At the end of the villain turn, Ambuscade deals the hero character with the most cards in play 2 projectile damage.
            AddDealDamageAtEndOfTurnTrigger(this.TurnTaker, this.CharacterCard, c => c.IsHeroCharacterCard, TargetType.MostCardsInPlay, 2, DamageType.Projectile);
        }
    }
}
