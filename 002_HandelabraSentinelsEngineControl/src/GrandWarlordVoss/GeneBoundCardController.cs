/*
 * Base controller for gene-bound minions: subclasses set damage type, amount and a targeting flag
 * in their constructors, and AddTriggers turns these into immunity to that damage type plus an
 * end-of-turn damage response. The flags are checked in a fixed order, so at most one targeting
 * mode applies, and with none set the response deals no damage. Subclasses may also override
 * EndOfTurnResponse outright.
 */
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using System;
using System.Collections;
using System.Collections.Generic;


namespace Handelabra.Sentinels.Engine.Controller.GrandWarlordVoss
{
	public class GeneBoundCardController : CardController
	{
		
		public GeneBoundCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

        protected bool DamageAllHeroes { get; set; }

        /// <summary>
        /// Stays 0 unless a subclass sets it.
        /// </summary>
        protected int DamageAmount { get; set; }

        protected bool DamageHighestHero { get; set; }

        protected bool DamageLowestHero { get; set; }

        /// <summary>
        /// The immunity lambda reads this property each time it runs, so the value a subclass
        /// constructor assigns is the one used; if unset it holds the enum's default.
        /// </summary>
        protected DamageType DamageType { get; set; }



        public override void AddTriggers()
		{
			// This card is immune to damage of its own damage type.
			this.AddImmuneToDamageTrigger((DealDamageAction d) => d.Target == this.Card && d.DamageType == this.DamageType);
			// At the end of this deck's turn, deal damage to heroes.
			this.AddEndOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, new Func<PhaseChangeAction, IEnumerator>(this.EndOfTurnResponse), TriggerType.DealDamage, null);
		}

        // Deal damage to the lowest HP hero, the highest HP hero or all heroes, depending on the settings.
        protected virtual IEnumerator EndOfTurnResponse(PhaseChangeAction phaseChange)
        {
            IEnumerator damage = null;

            // Priority is lowest, then highest, then all: a subclass setting both DamageLowestHero
            // and DamageAllHeroes would only hit the lowest-HP hero.
            if (this.DamageLowestHero)
            {
                 damage = this.DealDamageToLowestHP(base.Card, 1, (Card c) => c.IsHero, this.DamageAmount, this.DamageType, false, false, null, 1, null, null);
            }
            else if (this.DamageHighestHero)
            {
                 damage = this.DealDamageToHighestHP(base.Card, 1, (Card c) => c.IsHero, this.DamageAmount, this.DamageType, false, false, null, 1, null, null, false);
            }
            else if (this.DamageAllHeroes)
            {
                damage = this.DealDamage(base.Card, (Card c) => c.IsHero, this.DamageAmount, this.DamageType, false, false, null, null, null, false, null, null, false);
            }
            // With no flag set, damage stays null and the coroutine ends without dealing damage.
            if (damage != null)
            {
                if (this.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(damage);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(damage);
                    yield return null;
                }
            }
            yield break;;
        }

        public override IEnumerator Play()
		{
			yield return null;
		}
	}
}
