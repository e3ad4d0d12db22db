/*
 * Base for cards that make themselves indestructible: the constructor registers this controller in
 * the indestructibility list, and the query answers true only for this card itself.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Spite
{
    public abstract class DrugCardController : CardController
    {
        public DrugCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            base.AddThisCardControllerToList(CardControllerListType.MakesIndestructible);
        }

        public override bool AskIfCardIsIndestructible(Card card)
        {
            return card == Card;
        }
    }
}
