using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.IronLegacy
{
    /// <summary>
    /// Ongoing that reduces damage to Iron Legacy by 1 and heals him by H HP each start of turn, so
    /// with 4 heroes he regains 4.
    /// </summary>
    public class ArmoredFortitudeCardController : CardController
    {
        public ArmoredFortitudeCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {          
            // Reduce damage to Iron Legacy by 1.
            AddReduceDamageTrigger(c => c == CharacterCard, 1);
            
            // At the start of the villain turn, Iron Legacy regains H HP.
            AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction p) => GainHP(CharacterCard, H), TriggerType.GainHP);      
        }
    }
}
