/*
 * Shields Fanatic's character card with two triggers: damage of exactly 1 to her is prevented, and
 * damage of 5 or more is reduced by 2, e.g. 5 becomes 3.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.Fanatic
{
    public class UndauntedCardController : CardController
    {
        public UndauntedCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            /* "Fanatic is immune to 1 damage."
             * "Reduce damage of 5 or more dealt to Fanatic by 2." */
            AddPreventDamageTrigger((DealDamageAction dd) => dd.Target == this.CharacterCard && dd.Amount == 1);
            AddReduceDamageTrigger((DealDamageAction dd) => dd.Amount >= 5, 2, null, (Card c) => c == this.CharacterCard);
        }

        /// <summary>
        /// Returning true for damage aimed at her flags that effect order matters, since another
        /// reduction that turns 2 into 1 can decide whether the prevention applies.
        /// </summary>
        public override bool CanOrderAffectOutcome(GameAction action)
        {
            return action is DealDamageAction && (action as DealDamageAction).Target == this.CharacterCard;
        }
    }
}
