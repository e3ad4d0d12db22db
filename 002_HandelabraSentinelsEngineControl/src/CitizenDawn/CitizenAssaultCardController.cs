/*
 * Shows a Citizen card with two triggers. At the end of its owner's turn it deals 1 melee damage
 * to the cards matched by IsHero. Whenever this card is the damage source while a card with
 * identifier CitizenBattery is in play and not under another card, that damage is raised by 1
 * before it applies. CitizenBatteryCardController holds the mirror rule pointing back here, so the
 * two boost each other when both are out.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.CitizenDawn
{
    public class CitizenAssaultCardController : CardController
    {
        /// <summary>
        /// Identifier of the partner card whose presence switches on the damage boost; it is
        /// compared by identifier, not by title.
        /// </summary>
        private readonly string CITIZEN_BATTERY_IDENTIFIER = "CitizenBattery";

        public CitizenAssaultCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            
        }

        public override void AddTriggers()
        {
            AddEndOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, (PhaseChangeAction phaseChange) => this.DealDamageResponse(phaseChange), TriggerType.DealDamage);
            // Before timing lets the increase change the pending action, and the boost covers
            // every damage this card deals, including its end-of-turn hit: with the partner out,
            // each hero takes 1 + 1 = 2.
            AddTrigger<DealDamageAction>((DealDamageAction dealDamage) => dealDamage.DamageSource.IsSameCard(Card) && this.GameController.IsCardInPlayAndNotUnderCard(CITIZEN_BATTERY_IDENTIFIER), (DealDamageAction dealDamage) => this.IncreaseDamageResponse(dealDamage), TriggerType.IncreaseDamage, TriggerTiming.Before);
        }

        private IEnumerator DealDamageResponse(PhaseChangeAction phaseChange)
        {
            IEnumerator dealDamageE = DealDamage(base.Card, (Card c) => c.IsHero, 1, DamageType.Melee);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(dealDamageE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(dealDamageE);
                yield return null;
            }
        }

        private IEnumerator IncreaseDamageResponse(DealDamageAction dealDamage)
        {
            // Adds 1 to the amount of the damage action that matched the trigger.
            IEnumerator increaseE = IncreaseDamage(dealDamage, 1, false);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(increaseE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(increaseE);
                yield return null;
            }
        }
    }
}
