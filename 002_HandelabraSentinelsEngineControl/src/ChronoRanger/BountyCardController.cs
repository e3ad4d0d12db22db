/*
 * Shared base for bounty cards that enter play next to a chosen card. Subclasses replace
 * NextToCardCriteria in their constructors, and DeterminePlayLocation asks the player for a card
 * that matches it. IsBountyTarget lets subclass triggers test whether a card is currently a bounty
 * target.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.ChronoRanger
{
    public abstract class BountyCardController : CardController
    {
        /// <summary>
        /// Defaults to any target. A subclass constructor runs after this base constructor, so the
        /// subclass's assignment wins.
        /// </summary>
        public LinqCardCriteria NextToCardCriteria { get; set; }

        public BountyCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            NextToCardCriteria = new LinqCardCriteria((Card c) => c.IsTarget, "targets");
        }

        public override IEnumerator DeterminePlayLocation(List<MoveCardDestination> storedResults, bool isPutIntoPlay, List<IDecision> decisionSources, Location overridePlayArea = null, LinqTurnTakerCriteria additionalTurnTakerCriteria = null)
        {
            // The chosen destination goes into the caller's storedResults list rather than being
            // returned.
            IEnumerator coroutine = this.SelectCardThisCardWillMoveNextTo(NextToCardCriteria, storedResults, isPutIntoPlay, decisionSources);
            if (this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            yield break;
        }

        public bool IsBountyTarget(Card c)
        {
            // A card counts if this card sits next to it. It also counts if any active
            // BountyTargetStatusEffect names it as Target, whichever card created that effect.
            return this.IsThisCardNextToCard(c) || this.GameController.StatusEffectControllers.Where(sec => sec.StatusEffect is BountyTargetStatusEffect && ((BountyTargetStatusEffect)sec.StatusEffect).Target == c).Count() > 0;
        }
    }
}
