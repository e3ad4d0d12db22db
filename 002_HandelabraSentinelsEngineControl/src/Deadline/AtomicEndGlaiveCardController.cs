using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Deadline
{
    /// <summary>
    /// Persistent villain card that hits the strongest hero target each villain turn.
    /// </summary>
    public class AtomicEndGlaiveCardController : CardController
    {
        public AtomicEndGlaiveCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowHeroTargetWithHighestHP();

            
        }

        public override void AddTriggers()
        {
            //At the end of the villain turn, this card deals 3 damage to the hero target with 
            //the highest HP.
            AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction p) =>
                DealDamageToHighestHP(Card, 1, (Card c) => c.IsHero, 3, DamageType.Energy), TriggerType.DealDamage);
        }
    }
}
