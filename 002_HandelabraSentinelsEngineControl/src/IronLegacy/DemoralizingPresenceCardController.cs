using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.IronLegacy
{
    /// <summary>
    /// Ongoing that increases Iron Legacy's damage by 1 and makes hero targets hurt themselves each
    /// turn.
    /// </summary>
    public class DemoralizingPresenceCardController : CardController
    {
        public DemoralizingPresenceCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // Increase damage dealt by Iron Legacy by 1.
            AddIncreaseDamageTrigger((DealDamageAction dd) => dd.DamageSource.IsSameCard(CharacterCard), 1);

            // At the end of your turn, each hero target deals itself 1 psychic damage.
            AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction p) => DealDamageToSelf(c => c.IsHero, 1, DamageType.Psychic), TriggerType.DealDamage);
            
        }
    }
}
