/*
 * Raises all damage from the character card by 1 and, after it hits, lets the character card hit a
 * different target for the same amount and type. Only the first copy in play answers the follow-up
 * triggers. After its own follow-up, or after it is destroyed, a copy hands its first stored
 * follow-up result to a second copy in play, which repeats the extra hit. _storedResults carries
 * those results between DealMoreDamageResponse and SpecialHandingOfSecondDualCrowbars.
 */
using System;
using System.Collections;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.MrFixer
{
    public class DualCrowbarsCardController : ToolCardController
    {
        public DualCrowbarsCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // Fires after a single damage action from the character card that did deal damage.
            // Damage from a Dual Crowbars card itself is excluded so the extra hit does not chain,
            // and damage that is part of a sequence is left to the round trigger below.
            AddTrigger<DealDamageAction>((DealDamageAction dd) => IsFirstOrOnlyCopyOfThisCardInPlay() && dd.DamageSource.IsSameCard(CharacterCard) && dd.DidDealDamage && dd.CardSource.Card.Identifier != Card.Identifier && !dd.SequenceIndex.HasValue, DealMoreDamageResponse, TriggerType.DealDamage, TriggerTiming.After);
            // A round of damage is judged by its first action, so a round answers once, not once
            // per target; rounds that come from a Dual Crowbars source are skipped.
            AddTrigger((DoneRoundOfDamageAction dr) => IsFirstOrOnlyCopyOfThisCardInPlay() && dr.DealDamageActions.FirstOrDefault() is DealDamageAction dealDamageAction && dealDamageAction.DamageSource.IsSameCard(CharacterCard) && dealDamageAction.DidDealDamage && !dr.CardSource.AssociatedCardSources.Select((cardSource) => cardSource.Card.Identifier).Contains(Card.Identifier), (DoneRoundOfDamageAction dr) => DealMoreDamageResponse(dr.DealDamageActions.First()), TriggerType.DealDamage, TriggerTiming.After);
            // This increase is not limited to the first copy, unlike the two triggers above.
            AddIncreaseDamageTrigger((DealDamageAction dd) => dd.DamageSource.IsSameCard(CharacterCard), 1);
            // When this copy is destroyed, the second copy gets the chance to make the extra hit
            // that this copy can no longer make.
            AddAfterDestroyedAction(SpecialHandingOfSecondDualCrowbars);
        }
        public IEnumerator DealMoreDamageResponse(DealDamageAction dd)
        {
            _storedResults = new List<DealDamageAction>();
            // Same amount, damage type and irreducibility as the triggering hit, but never against
            // the same target: if A took 3 fire, a target other than A is chosen for 3 fire.
            IEnumerator coroutine = SelectTargetAndDealDamage(CharacterCard, dd.Amount, dd.DamageType, true, dd.IsIrreducible, (Card c) => c != dd.Target, null, _storedResults);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
            }

            // This runs only after the extra damage is resolved, because the second copy copies
            // the first stored result.
            coroutine = SpecialHandingOfSecondDualCrowbars(dd);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
            }
        }

        /// <summary>
        /// The second copy acts only if it is in play and either this card has left play or this
        /// card is the first copy. A missing second copy or an empty result list does nothing, and
        /// the list is cleared afterwards either way.
        /// </summary>
        private IEnumerator SpecialHandingOfSecondDualCrowbars(GameAction action)
        {
            if (!_sentDamageToSecondDualCrowbars && _storedResults != null)
            {
                Card card = FindCardsWhere((Card c) => c.Identifier == Card.Identifier && c != Card && c.IsInPlayAndHasGameText).FirstOrDefault();
                var dd = _storedResults.FirstOrDefault();
                if (card != null && dd != null)
                {
                    DualCrowbarsCardController dualCrowbarsCardController = (DualCrowbarsCardController)FindCardController(card);
                    // If the other card were the first copy, it would already answer the triggers
                    // itself.
                    if (!Card.IsInPlayAndHasGameText || !dualCrowbarsCardController.IsFirstOrOnlyCopyOfThisCardInPlay())
                    {
                        // Set while the other copy's response runs, so that a nested call on this
                        // instance during that time passes over the handoff.
                        _sentDamageToSecondDualCrowbars = true;
                        IEnumerator coroutine = SendMessage($"Another copy of {card.Title} initiates more damage!", Priority.Medium, new Card[1]
                        {
                    card
                        }, false);
                        IEnumerator dealMoreDamageCoroutine = dualCrowbarsCardController.DealMoreDamageResponse(dd);
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(coroutine);
                            yield return GameController.StartCoroutine(dealMoreDamageCoroutine);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(coroutine);
                            GameController.ExhaustCoroutine(dealMoreDamageCoroutine);
                        }
                        _sentDamageToSecondDualCrowbars = false;
                    }
                }
                // Cleared, so that a later destruction does not replay an old hit.
                _storedResults = new List<DealDamageAction>();
            }
        }

        private bool _sentDamageToSecondDualCrowbars;
        /// <summary>
        /// Null until the first follow-up, which makes the after-destroyed handoff do nothing for a
        /// copy that never made an extra hit.
        /// </summary>
        private List<DealDamageAction> _storedResults;
    }
}
