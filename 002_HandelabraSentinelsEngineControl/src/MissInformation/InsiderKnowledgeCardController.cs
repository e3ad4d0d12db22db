using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.MissInformation
{
    /// <summary>
    /// Shields the villain character card and keeps drawing Diversion cards back from the trash.
    /// </summary>
    public class InsiderKnowledgeCardController : CardController
    {
        public InsiderKnowledgeCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // Shows how many Diversion cards are in the villain trash, since those are what the
            // start-of-turn trigger can play.
            SpecialStringMaker.ShowNumberOfCardsAtLocation(base.TurnTaker.Trash, new LinqCardCriteria(c => c.IsDiversion, "diversion"), null);
        }

        public override void AddTriggers()
        {
            //Reduce damage for the villain character card by 1.
            AddReduceDamageTrigger((Card c) => c == base.CharacterCard, 1);
            //At the start of the villain turn, play a {Diversion} card from the villain trash.
            AddStartOfTurnTrigger(tt => tt == TurnTaker, (PhaseChangeAction p) => PlayCardsFromLocation(TurnTaker.Trash, new LinqCardCriteria(c => c.IsDiversion, "diversion"), true, true, 1), TriggerType.PlayCard);
        }
    }
}
