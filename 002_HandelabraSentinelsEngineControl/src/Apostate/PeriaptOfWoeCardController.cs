/*
 * Villain card with two passive effects: damage whose source is the villain character card is
 * increased by 1, and damage dealt to this card is reduced by 2.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.Apostate
{
    public class PeriaptOfWoeCardController : CardController
    {
        //==============================================================
        // Increase damage dealt by Carlton Drake by 1
        // Reduce all damages to this card by 2
        //==============================================================

        public PeriaptOfWoeCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // IsSameCard compares the damage source with CharacterCard, so only that card's damage
            // gets the bonus.
            AddIncreaseDamageTrigger((DealDamageAction dealDamage) => dealDamage.DamageSource.IsSameCard(this.CharacterCard), 1);
            // For example, a 3-damage hit on this card lands as 1.
            AddReduceDamageTrigger((Card c) => c == this.Card, 2);
        }
    }
}
