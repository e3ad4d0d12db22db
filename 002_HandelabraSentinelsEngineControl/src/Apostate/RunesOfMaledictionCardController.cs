/*
 * While in play, this card reduces damage to relics by 2. When destroyed, it plays demons from the
 * villain trash, passing H as the count. The constructor shows how many demons are in that trash.
 */
using Handelabra;
using Handelabra.Sentinels.Engine;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Apostate
{
    public class RunesOfMaledictionCardController : CardController
    {
        public RunesOfMaledictionCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowNumberOfCardsAtLocation(TurnTaker.Trash, new LinqCardCriteria((Card c) => c.IsDemon, "demon"));
        }

        public override void AddTriggers()
        {
            AddReduceDamageTrigger((Card c) => c.IsRelic, 2);
            AddAfterDestroyedAction((GameAction a) => PlayCardsFromLocation(this.TurnTaker.Trash, new LinqCardCriteria((Card c) => c.IsDemon, "demon"), true, true, H));
        }
    }
}
