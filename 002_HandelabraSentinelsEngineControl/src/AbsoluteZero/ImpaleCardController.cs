/*
 * A card that is placed next to a target that is not a hero. At the start of its owner's turn, the
 * character card deals that target 2 cold damage, and this card is destroyed if that target leaves
 * play.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.AbsoluteZero
{
    public class ImpaleCardController : CardController
    {
        public ImpaleCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {

        }

        /// <summary>
        /// Replaces the usual play location. The player picks a target that is not a hero for this
        /// card to sit next to, and the choice goes into storedResults for the engine's move.
        /// </summary>
        public override IEnumerator DeterminePlayLocation(List<MoveCardDestination> storedResults, bool isPutIntoPlay, List<IDecision> decisionSources, Location overridePlayArea = null, LinqTurnTakerCriteria additionalTurnTakerCriteria = null)
        {
            var criteria = new LinqCardCriteria((Card c) => c.IsTarget && !c.IsHero, "non-hero targets", false);

            IEnumerator moveE = this.SelectCardThisCardWillMoveNextTo(criteria, storedResults, isPutIntoPlay, decisionSources);
            
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(moveE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(moveE);
                yield return null;
            }
            yield break;
        }

        public override void AddTriggers()
        {
            // The null check keeps the trigger from firing when this card is not next to anything,
            // so the response does not run without a card to damage.
            AddStartOfTurnTrigger((TurnTaker tt) => GetCardThisCardIsNextTo() != null && tt == this.TurnTaker, this.StartOfTurnResponse, TriggerType.DealDamage);
            AddIfTheCardThatThisCardIsNextToLeavesPlayDestroyThisCardTrigger();
        }

        private IEnumerator StartOfTurnResponse(PhaseChangeAction phaseChange)
        {
            // Looks up the neighbour again when the response runs, so the damage goes to whatever
            // card this one is next to at that moment.
            IEnumerator dealDamageE = this.DealDamage(this.CharacterCard, GetCardThisCardIsNextTo(), 2, DamageType.Cold);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(dealDamageE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(dealDamageE);
                yield return null;
            }
            yield break;
        }
    }
}
