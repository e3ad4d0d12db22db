/*
 * Sets one end-of-turn trigger in which this card deals 3 fire damage to the hero character card
 * with the most cards in play.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.CitizenDawn
{
    public class CitizenSummerCardController : CardController
    {
        public CitizenSummerCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {

        }

        public override void AddTriggers()
        {
            AddDealDamageAtEndOfTurnTrigger(TurnTaker, Card, (Card c) => c.IsHeroCharacterCard, TargetType.MostCardsInPlay, 3, DamageType.Fire, false, false, 1, 2);
        }
    }
}
