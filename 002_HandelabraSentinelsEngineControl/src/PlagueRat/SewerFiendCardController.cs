using System;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine;

namespace Handelabra.Sentinels.Engine.Controller.PlagueRat
{
    public class SewerFiendCardController : CardController
    {
        /// <summary>
        /// Only active hero character cards count as infected targets. Incapacitated heroes are
        /// excluded.
        /// </summary>
        private Func<Card, bool> infectedCriteria = (Card c) => c.IsHeroCharacterCard && c.Owner.IsHero && !c.Owner.ToHero().IsIncapacitatedOrOutOfGame && (c.IsInfected);

        public SewerFiendCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        } //constructor

		// Sewer Fiend is immune to toxic damage.
		public override void AddTriggers()
		{
			//SPECIAL RULE:  The Sewer Fiend is immune to Toxic damage.
			AddImmuneToDamageTrigger((DealDamageAction dd) => dd.Target == CharacterCard && dd.DamageType == DamageType.Toxic);

			//BEFORE: Damage dealt to the Sewer Fiend by the environment is redirected to an infected hero. If no hero is infected, that damage is cancelled.
			AddTrigger<DealDamageAction>((DealDamageAction dd) => dd.Target == CharacterCard && dd.DamageSource.IsEnvironment && AreThereInfectedHeroes(), (DealDamageAction dd) => SelectTargetAndRedirectDamage(dd, infectedCriteria), TriggerType.RedirectDamage, TriggerTiming.Before);
			// With no infected hero available, environment damage to this card is cancelled
			// instead of redirected, so the villain never takes that damage.
			AddTrigger<DealDamageAction>((DealDamageAction dd) => dd.Target == CharacterCard && dd.DamageSource.IsEnvironment && !AreThereInfectedHeroes(), (DealDamageAction dd) => CancelAction(dd, true, true), TriggerType.CancelAction, TriggerTiming.Before);
		} // AddTriggers()

		private bool AreThereInfectedHeroes()
		{
			return GameController.FindCardsWhere(infectedCriteria, true).Count() > 0;
		} // AreThereInfectedHeroes()
	} //class
}
