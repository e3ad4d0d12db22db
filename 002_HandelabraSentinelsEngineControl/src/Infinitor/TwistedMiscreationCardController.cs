using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Infinitor
{
    public class TwistedMiscreationCardController : CardController
    {
        public TwistedMiscreationCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            base.SpecialStringMaker.ShowHeroTargetWithHighestHP();
        }

        /// <summary>
        /// A manifestation minion that takes at most 1 damage per hit and hits the highest-HP hero
        /// target for H energy.
        /// </summary>
        public override void AddTriggers()
        {
            // Reduce damage dealt to this card to 1.
            base.AddReduceDamageToSetAmountTrigger((DealDamageAction dd) => dd.Target == this.Card, 1);

            // At the end of the villain turn, this card deals 1 hero target with the highest HP [H] energy damage.
            base.AddEndOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, (PhaseChangeAction p) => DealDamageToHighestHP(this.Card, 1, (Card c) => c.IsHero, H, DamageType.Energy, numberOfTargets: 1), TriggerType.DealDamage);
        }
    }
}
