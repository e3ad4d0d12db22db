using System;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.FrightTrainTeam
{
    public class RebuiltToSurviveCardController : CardController
    {
        public RebuiltToSurviveCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // Reduce damage dealt to Fright Train by 2 if that damage is equal to or greater than 5.
            AddReduceDamageTrigger(dd => {
                Console.WriteLine("\tdd.Amount: " + dd.Amount);
                return dd.Amount >= 5; }, 2, null, (Card c) => c == CharacterCard);

            // At the end of your turn, Fright Train is healed 1 HP.
            AddEndOfTurnTrigger(tt => tt == TurnTaker, p => GainHP(CharacterCard, 1), TriggerType.GainHP);
        }

        // Ongoing - responds before damage is dealt - need to order to ensure that reduction occurs before healing.
        public override bool CanOrderAffectOutcome(GameAction action)
        {
            // Ordering only matters for damage dealt to the villain character.
            return action is DealDamageAction && (action as DealDamageAction).Target == CharacterCard;
        }
    }
}
