/*
 * Keeps the shrine and the cards under it fixed in place. It always shows how many cards are under
 * it and makes itself and those cards indestructible. It cancels any move of itself, and any move
 * out from under it to anywhere but the villain play area.
 */
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.TheEnnead
{
    public class TheShrineOfTheEnneadCardController : CardController
    {
        public TheShrineOfTheEnneadCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowNumberOfCardsUnderCard(Card, () => true);
            AddThisCardControllerToList(CardControllerListType.MakesIndestructible);
        }
        public override void AddTriggers()
        {
            // Only allow moves which put this card into play
            AddTrigger<MoveCardAction>((MoveCardAction m) => m.CardToMove == Card || (m.Origin == Card.UnderLocation && m.Destination != TurnTaker.PlayArea), (MoveCardAction m) => CancelAction(m), TriggerType.CancelAction, TriggerTiming.Before);
        }

        #region Indestructibility

        public override bool AskIfCardIsIndestructible(Card card)
        {
            // Indestructibility covers this card and anything in its under-location, and nothing
            // else.
            if (card == Card || card.Location == Card.UnderLocation)
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
