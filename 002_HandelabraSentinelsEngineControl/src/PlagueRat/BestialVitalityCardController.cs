/*
 * While in play, reduces damage dealt to its owner's character card by 1, and at the end of that
 * owner's turn heals that character card 3 HP.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
 
namespace Handelabra.Sentinels.Engine.Controller.PlagueRat
{
    public class BestialVitalityCardController : CardController
    {
        public BestialVitalityCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            AddReduceDamageTrigger((Card c) => c == CharacterCard, 1);
            AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction p) => GainHP(CharacterCard, 3), TriggerType.GainHP);
        }
    }
}
