using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.KaargraWarfang
{
    /// <summary>
    /// Durable minion that punishes the hero with the biggest board.
    /// </summary>
    public class ImpassableAndolinCardController : CardController
    {

        public ImpassableAndolinCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {

        }

        public override void AddTriggers()
        {
            // Reduce damage dealt to this card by 1.
            AddReduceDamageTrigger((Card c) => c == Card, 1);
            // At the end of this card's turn, this card deals the HERO character card with the most cards in its play area H-2 melee damage.
            AddDealDamageAtEndOfTurnTrigger(TurnTaker, Card, (Card c) => c.IsHeroCharacterCard, TargetType.MostCardsInPlay, H - 2, DamageType.Melee);
        }
    }
}
