/*
 * Villain card that scales with the cohort count. At the start of its owner's turn, the decision
 * maker destroys hero ongoing or equipment cards, as many as there are cohort cards in play; for
 * example, three cohorts in play allow three. At the end of that turn it plays Muninn from its
 * owner's trash, matching Muninn, which brings this card back the same way.
 */
using System;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.TheMatriarch
{
    public class HuginnCardController : CardController
    {
        public HuginnCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria((Card c) => c.IsCohort, "cohort"));
        }

        public override void AddTriggers()
        {
            // The count is a function, so it is evaluated when the destruction resolves rather
            // than when the trigger is registered.
            AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction p) => SelectAndDestroyCards(DecisionMaker, new LinqCardCriteria((Card c) => c.IsHero && (c.IsOngoing || IsEquipment(c)), "hero ongoing or equipment"), null, false, null, () => FindCardsWhere((Card c) => c.IsInPlay && c.IsCohort).Count())
            , TriggerType.DestroyCard);

            AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction p) => PlayCardFromLocation(TurnTaker.Trash, "Muninn", true), TriggerType.PlayCard);
        }
    }
}
