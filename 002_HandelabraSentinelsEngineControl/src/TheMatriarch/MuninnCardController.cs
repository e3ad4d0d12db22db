/*
 * Villain card that scales with the number of cohort cards in play, counted anew for each damage
 * action. It raises damage dealt by the villain character card by that count and reduces damage
 * dealt to the character card or to any cohort by the same count. For example, two cohorts give +2
 * and −2. At the end of its owner's turn it plays Huginn from the trash.
 */
using System;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.TheMatriarch
{
    public class MuninnCardController : CardController
    {
        public MuninnCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria((Card c) => c.IsCohort, "cohort"));
        }

        public override void AddTriggers()
        {
            AddIncreaseDamageTrigger((DealDamageAction dd) => dd.DamageSource.IsSameCard(this.CharacterCard), (DealDamageAction dd) => this.FindCardsWhere((Card c) => c.IsInPlay && c.IsCohort).Count());

            // The target check does not require the cohort to be in play; only the amount counts
            // in-play cohorts.
            base.AddReduceDamageTrigger((DealDamageAction dd) => dd.Target == CharacterCard || dd.Target.IsCohort, null, (DealDamageAction dd) => this.FindCardsWhere((Card c) => c.IsInPlay && c.IsCohort).Count(), null);

            AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction p) => PlayCardFromLocation(TurnTaker.Trash, "Huginn", true), TriggerType.PlayCard);
        }
    }
}
