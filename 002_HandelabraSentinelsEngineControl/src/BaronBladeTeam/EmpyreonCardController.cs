/*
 * At the end of its owner's turn, this card deals 1 energy damage to itself and then 1 energy
 * damage to every target that is not villain. While "CaptainCosmicCharacter" is active, energy
 * damage dealt to this card is reduced by 1. For example, that reduction turns the 1-point
 * self-hit into 0.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.BaronBladeTeam
{
    public class EmpyreonCardController : CardController
    {
        public EmpyreonCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, EndOfTurnDamageResponse, TriggerType.DealDamage);
            // The reduction is limited to energy damage and to targets equal to this card. It is
            // checked on each damage action, so it switches on and off with the hero's status.
            AddReduceDamageTrigger((DealDamageAction dd) => IsHeroActiveInThisGame("CaptainCosmicCharacter") && dd.DamageType == DamageType.Energy, 1, null, (Card c) => c == Card);
        }
        
        private IEnumerator EndOfTurnDamageResponse(PhaseChangeAction p)
        {
            // This card is both source and target, and the self-hit runs before the hit on the
            // non-villain targets.
            IEnumerator coroutine = DealDamage(Card, Card, 1, DamageType.Energy);
            if(this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            } 
            else 
            {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
                
            // The filter is only !IsVillain, so any target without the villain flag is hit.
            coroutine = this.DealDamage(this.Card, (Card c) => !c.IsVillain, 1, DamageType.Energy);
            if(this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
        }
    }
}
