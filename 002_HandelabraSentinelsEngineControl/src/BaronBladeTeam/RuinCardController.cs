/*
 * At the end of its owner's turn, this card deals 1 infernal damage to the hero target with the
 * lowest HP. Then, if "TheArgentAdeptCharacter" is active in the game, the decision maker selects
 * and destroys 1 card matching IsInstrument. The destroy step runs only after the damage has
 * finished.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.BaronBladeTeam
{
    public class RuinCardController : CardController
    {
        public RuinCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // The helper text's (1, 1) matches the rank 1 lowest-HP target hit below.
            base.SpecialStringMaker.ShowHeroTargetWithLowestHP(1, 1);
        }

        public override void AddTriggers()
        {
            AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DealDamageAndDestroyInstrumentResponse, TriggerType.DealDamage);
        }
        
        private IEnumerator DealDamageAndDestroyInstrumentResponse(PhaseChangeAction phaseChange)
        {
            // This card, not the character card, is the damage source, and 1 is both the rank and
            // the amount.
            IEnumerator coroutine = this.DealDamageToLowestHP(this.Card, 1, (Card c) => c.IsHero, 1, DamageType.Infernal);
            if(this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            } else {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            
            if (IsHeroActiveInThisGame("TheArgentAdeptCharacter"))
            {
                // The criteria check only IsInstrument, with no owner or in-play filter, and the
                // count of 1 limits the selection to a single card.
                coroutine = this.SelectAndDestroyCards(this.DecisionMaker, new LinqCardCriteria((Card c) => c.IsInstrument, "instrument"), 1);
                if(UseUnityCoroutines)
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
