using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheChairman
{
    /// <summary>
    /// Thief has the player to the right destroy a hero ongoing or equipment card at the end of
    /// this villain's turn.
    /// </summary>
    public class ThiefCardController : CardController
    {
        public ThiefCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {

        }

        public override void AddTriggers()
        {
			//At the end of this villain's turn, Thief causes the player to their right to select and destroy 1 hero ongoing or equipment card.
			AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction p) => SelectAndDestroyCard(HeroTurnTakerController, new LinqCardCriteria((Card c) => c.IsHero && (c.IsOngoing || IsEquipment(c)), "hero ongoing or equipment")
                , false, null), TriggerType.DestroyCard, null);
        }
    }
}
