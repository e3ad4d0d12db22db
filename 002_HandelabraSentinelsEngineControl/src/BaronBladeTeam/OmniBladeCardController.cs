/*
 * At the end of its owner's turn, this card deals 2 melee damage to the hero target with the
 * highest HP. Then, if "OmnitronXCharacter" is active in the game, cards matching IsDevice gain 2
 * HP. The hero check is made after the damage has resolved.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.BaronBladeTeam
{
    public class OmniBladeCardController : CardController
    {
        public OmniBladeCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // The helper text's rank of 1 matches the rank passed to DealDamageToHighestHP below.
            this.SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 1);
        }

        public override void AddTriggers()
        {
            AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DealDamageAndGainHPResponse, TriggerType.DealDamage);
        }
        
        private IEnumerator DealDamageAndGainHPResponse(PhaseChangeAction phaseChange)
        {
            // This card is the damage source, 1 is the HP rank and 2 is the amount.
            IEnumerator coroutine = this.DealDamageToHighestHP(this.Card, 1, (Card c) => c.IsHero, 2, DamageType.Melee);
            if(this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            } else {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            
            if (this.IsHeroActiveInThisGame("OmnitronXCharacter"))
            {
                // The IsDevice filter has no owner check, so devices of any side can gain HP.
                coroutine = this.GainHP(this.DecisionMaker, (Card c) => c.IsDevice, 2);
                if(this.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(coroutine);
                } else {
                    this.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
        }
    }
}
