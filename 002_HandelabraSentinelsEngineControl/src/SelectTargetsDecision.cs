/*
 * Runs a multi-target selection as a series of SelectTargetDecision sub-decisions, each carrying
 * the same damage details so every pick can be previewed as damage. GetNextSelectCardDecision
 * re-queries the cards that match Criteria, can drop cards already picked, and works out whether
 * the next pick may be skipped. It then numbers the pick in the sequence and appends it to
 * _selectCardDecisions, which the next call reads back. The amount is either fixed or per target,
 * mirroring the two SelectTargetDecision constructors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class SelectTargetsDecision : SelectCardsDecision
    {
        /// <summary>
        /// Forwards the selection settings to SelectCardsDecision and keeps the damage details to
        /// pass to each sub-decision.
        /// </summary>
        public SelectTargetsDecision(GameController gameController, HeroTurnTakerController hero,
            Func<Card, bool> criteria, int? numberOfCards = 1, bool isOptional = false,
            int? requiredDecisions = null, bool allowAutoDecide = false,
            DamageSource damageSource = null,
            int? amount = null, DamageType? damageType = null, bool isIrreducible = false,
            IEnumerable<DealDamageAction> followUpDamageInformation = null, Func<Card, IEnumerable<DealDamageAction>> dynamicFollowUpDamageInformation = null,
            bool selectTargetsEvenIfCannotPerformAction = false, Func<int> dynamicNumberOfTargets = null,
            Func<string> extraInfo = null, SelectionType selectionType = SelectionType.SelectTarget, 
            List<DealDamageAction> storedResultsAction = null,
            Func<Card, object> choiceOrdering = null, Func<DealDamageAction, IEnumerator> addStatusEffect = null,
            CardSource cardSource = null)
            : base(gameController, hero, criteria, selectionType, numberOfCards, isOptional, requiredDecisions, true, allowAutoDecide, false, dynamicNumberOfTargets, null, extraInfo, choiceOrdering, cardSource)
        {
            DamageSource = damageSource;
            Amount = amount;
            DamageType = damageType;
            IsIrreducible = isIrreducible;
            FollowUpDamageInformation = followUpDamageInformation;
            DynamicFollowUpDamageInformation = dynamicFollowUpDamageInformation;
            SelectTargetsEvenIfCannotPerformAction = selectTargetsEvenIfCannotPerformAction;
            StoredResultsAction = storedResultsAction;
            AddStatusEffect = addStatusEffect;
        }

        public SelectTargetsDecision(GameController gameController, HeroTurnTakerController hero,
            Func<Card, bool> criteria, int? numberOfCards = 1, bool isOptional = false,
            int? requiredDecisions = null, bool allowAutoDecide = false,
            DamageSource damageSource = null, Func<Card, int?> dynamicAmount = null, DamageType? damageType = null,
            bool isIrreducible = false,
            IEnumerable<DealDamageAction> followUpDamageInformation = null, Func<Card, IEnumerable<DealDamageAction>> dynamicFollowUpDamageInformation = null,
            bool selectTargetsEvenIfCannotPerformAction = false, Func<int> dynamicNumberOfTargets = null,
            Func<string> extraInfo = null, SelectionType selectionType = SelectionType.SelectTarget, 
            List<DealDamageAction> storedResultsAction = null,
            Func<Card, object> choiceOrdering = null, Func<DealDamageAction, IEnumerator> addStatusEffect = null,
            CardSource cardSource = null)
            : this(gameController, hero, criteria, numberOfCards, isOptional, requiredDecisions, allowAutoDecide,
            damageSource, 0, damageType, isIrreducible, followUpDamageInformation, dynamicFollowUpDamageInformation, 
            selectTargetsEvenIfCannotPerformAction, dynamicNumberOfTargets, extraInfo, selectionType, storedResultsAction, 
            choiceOrdering, addStatusEffect, cardSource)
        {
            // The chained call set Amount to 0. Storing the delegate and resetting Amount to null
            // makes GetNextSelectCardDecision take the dynamic-amount branch.
            DynamicAmount = dynamicAmount;
            Amount = null;
        }

        public int? Amount { get; private set; }
        public Func<Card, int?> DynamicAmount { get; private set; }
        public DamageSource DamageSource { get; set; }
        public DamageType? DamageType { get; set; }
        public bool IsIrreducible { get; set; }
        public IEnumerable<DealDamageAction> FollowUpDamageInformation { get; set; }
        public Func<Card, IEnumerable<DealDamageAction>> DynamicFollowUpDamageInformation { get; set; }
        public bool SelectTargetsEvenIfCannotPerformAction { get; set; }
        public List<DealDamageAction> StoredResultsAction { get; set; }
        public Func<DealDamageAction, IEnumerator> AddStatusEffect { get; set; }

        public override SelectCardDecision GetNextSelectCardDecision()
        {
            Log.Debug(LogName.Core, "SelectTargetsDecision.GetNextSelectCardDecision");
            // Choices are recomputed for each sub-decision, so cards that start or stop matching
            // Criteria after earlier picks are taken into account.
            IEnumerable<Card> choices = GameController.FindCardsWhere(Criteria, true);

            if (EliminateOptions)
            {
                // A card is removed when an earlier sub-decision selected it. If both that
                // decision's recorded play index and the card's current PlayIndex are known, they
                // must also match. Example: a card recorded at play index 4 that now has PlayIndex
                // 7 is offered again.
                choices = choices.Where(card => _selectCardDecisions.Where(d =>
                {
                    if (d.SelectedCard == card)
                    {
                        if (d.PlayIndexOfSelectedCard != null && card.PlayIndex != null)
                        {
                            return d.PlayIndexOfSelectedCard.Value == card.PlayIndex.Value;
                        }
                        return true;
                    }
                    return false;
                }).Count() == 0);
            }

            // Once the number of sub-decisions reaches RequiredDecisions, the next one is
            // optional. Example: with RequiredDecisions 2 and two decisions already made this
            // gives true, so the third pick may be declined. With RequiredDecisions null, every
            // pick is required.
            var groupDecision = RequiredDecisions != null && RequiredDecisions <= _selectCardDecisions.Count();

            SelectTargetDecision decision = null;
            string id = GetNextSubDecisionIdentifier();
            // Picks the SelectTargetDecision constructor that matches how the amount was given.
            // additionalCriteria, dynamicNumberOfTimes and gameAction are passed as null.
            if (DynamicAmount != null)
            {
                decision = new SelectTargetDecision(GameController, HeroTurnTakerController, choices, groupDecision, AllowAutoDecide, null,
                    DamageSource, DynamicAmount, DamageType, IsIrreducible, null, null, FollowUpDamageInformation,
                    DynamicFollowUpDamageInformation, SelectTargetsEvenIfCannotPerformAction, id, ExtraInfo, SelectionType,
                    AddStatusEffect, StoredResultsAction, CardSource);
            }
            else
            {
                decision = new SelectTargetDecision(GameController, HeroTurnTakerController, choices, groupDecision, AllowAutoDecide, null,
                    DamageSource, Amount, DamageType, IsIrreducible, null, null, FollowUpDamageInformation,
                    DynamicFollowUpDamageInformation, SelectTargetsEvenIfCannotPerformAction, id, ExtraInfo, SelectionType, AddStatusEffect, StoredResultsAction, CardSource);
            }

            // A sequence index is set only when neither count limits the selection to one card or
            // fewer, or when an override is given. Example: NumberOfCards 3 with no dynamic count
            // numbers the picks 1, 2, 3. NumberOfCards 1 leaves them unnumbered.
            // DynamicNumberOfCards is re-evaluated on each call.
            if (((DynamicNumberOfCards == null || DynamicNumberOfCards() > 1) && (NumberOfCards == null || (NumberOfCards != null && NumberOfCards > 1))) || OverrideSequenceIndex != null)
            {
                decision.SequenceIndex = OverrideSequenceIndex != null ? OverrideSequenceIndex.Value : _selectCardDecisions.Count() + 1;
            }

            // When the group is auto-decided, each new sub-decision is auto-decided as well.
            if (AutoDecided)
            {
                decision.AutoDecide();
            }

            // The decision is added only after it is built: the count above gives its index, and
            // the next call's elimination and optional checks include it.
            this._selectCardDecisions.Add(decision);

            return decision;
        }
    }

}
