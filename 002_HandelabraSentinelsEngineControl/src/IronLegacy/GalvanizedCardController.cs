/*
 * Keeps this card from being destroyed and adds 1 to every damage whose source is the villain
 * character card.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.IronLegacy
{
    public class GalvanizedCardController : Handelabra.Sentinels.Engine.Controller.CardController
    {
        public GalvanizedCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // Joins the MakesIndestructible list; the override below answers that check with true
            // only for this card itself, not for other cards.
            base.AddThisCardControllerToList(CardControllerListType.MakesIndestructible);
        }

        public override void AddTriggers()
        {
            this.AddIncreaseDamageTrigger((DealDamageAction dd) => dd.DamageSource.IsSameCard(base.CharacterCard), 1);
        }

        public override bool AskIfCardIsIndestructible(Card card)
        {
            return card == base.Card;
        }
    }
}
