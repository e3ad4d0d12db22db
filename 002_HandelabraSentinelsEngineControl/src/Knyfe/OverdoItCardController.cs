/*
 * At the start of its owner's turn, lets that player play a card from hand. At the end of that
 * turn, Knyfe either deals herself 2 psychic damage or this card is destroyed.
 */
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Knyfe
{
    public class OverdoItCardController : CardController
    {
        public OverdoItCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            AddStartOfTurnTrigger(tt => tt == TurnTaker, p => SelectAndPlayCardFromHand(HeroTurnTakerController, true), TriggerType.PlayCard);

            // Knyfe is both the source and the target of the 2 psychic damage. The alternative is
            // to destroy this card.
            AddEndOfTurnTrigger(tt => tt == TurnTaker, p => DealDamageOrDestroyThisCardResponse(p, CharacterCard, CharacterCard, 2, DamageType.Psychic), new TriggerType[] { TriggerType.DealDamage, TriggerType.DestroyCard }, null);   
        }
    }
}
