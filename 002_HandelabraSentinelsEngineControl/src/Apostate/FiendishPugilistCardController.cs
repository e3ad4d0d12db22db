/*
 * Villain card that, at the end of its owner's turn, deals H - 1 melee damage to the hero target
 * with the highest HP, and reduces damage dealt to the villain character card by 1.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Apostate
{
    public class FiendishPugilistCardController : CardController
    {
        public FiendishPugilistCardController(Card card, TurnTakerController turnTakerController) : base (card, turnTakerController)
        {
            // Displays the single highest-HP hero target, the same rank and count that the
            // end-of-turn trigger uses.
            this.SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 1);
        }

        public override void AddTriggers()
        {
            this.AddDealDamageAtEndOfTurnTrigger(this.TurnTaker, this.Card, (Card card) => card.IsHero, TargetType.HighestHP, H - 1, DamageType.Melee, false, false, 1, 1);
            this.AddReduceDamageTrigger((Card c) => c == base.CharacterCard, 1);
        }

    }
}
