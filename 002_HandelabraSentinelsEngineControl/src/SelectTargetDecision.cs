/*
 * Describes one choice of a target card, together with the damage details (source, amount, type,
 * irreducibility, follow-ups) needed to build a DealDamageAction preview for it. The amount is
 * either fixed in Amount or given per target by a delegate. The second constructor chains to the
 * first and then swaps the fixed amount for the delegate. DynamicAmount joins both forms into one
 * delegate, which DealDamageAction then builds from. For self-damage selections, ChooseIndex makes
 * the chosen card its own damage source.
 */
using System.Collections;
using System.Collections.Generic;
using System;

using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class SelectTargetDecision : SelectCardDecision
    {
        /// <summary>
        /// Per-target amount set only by the second constructor; it stays null when a fixed amount
        /// is used.
        /// </summary>
        private readonly Func<Card, int?> _dynamicAmount;
        /// <summary>
        /// Main constructor: it stores the damage details and hands the choices, criteria and
        /// gameAction to SelectCardDecision. The amount may be null.
        /// </summary>
        public SelectTargetDecision(GameController gameController, HeroTurnTakerController hero, 
            IEnumerable<Card> choices, bool isOptional, bool allowAutoDecide,
            Func<Card, bool> additionalCriteria, DamageSource damageSource,
            int? amount, DamageType? damageType, bool isIrreducible,
            Func<Card,int?> dynamicNumberOfTimes, GameAction gameAction,
            IEnumerable<DealDamageAction> followUpDamageInformation, Func<Card, IEnumerable<DealDamageAction>> dynamicFollowUpDamageInformation, 
            bool selectEvenIfCannotPerformAction, string overrideIdentifier = null, 
            Func<string> extraInfo = null, SelectionType selectionType = SelectionType.SelectTarget,
            Func<DealDamageAction, IEnumerator> addStatusEffect = null, 
            List<DealDamageAction> storedResultsAction = null, CardSource cardSource = null)
            : base(gameController, hero, selectionType, choices, isOptional, allowAutoDecide, additionalCriteria, gameAction, followUpDamageInformation, overrideIdentifier, extraInfo, false, true, cardSource)
        {
            DamageSource = damageSource;
            Amount = amount;
            DamageType = damageType;
            IsIrreducible = isIrreducible;
            DynamicNumberOfTimes = dynamicNumberOfTimes;
            FollowUpDamageInformation = followUpDamageInformation;
            DynamicFollowUpDamageInformation = dynamicFollowUpDamageInformation;
            SelectEvenIfCannotPerformAction = selectEvenIfCannotPerformAction;
            AddStatusEffect = addStatusEffect;
            StoredResultsAction = storedResultsAction;
        }

        public SelectTargetDecision(GameController gameController, HeroTurnTakerController hero,
            IEnumerable<Card> choices, bool isOptional, bool allowAutoDecide,
            Func<Card, bool> additionalCriteria, DamageSource damageSource,
            Func<Card, int?> dynamicAmount, DamageType? damageType, bool isIrreducible,
            Func<Card, int?> dynamicNumberOfTimes, GameAction gameAction,
            IEnumerable<DealDamageAction> followUpDamageInformation, Func<Card, IEnumerable<DealDamageAction>> dynamicFollowUpDamageInformation,
            bool selectEvenIfCannotPerformAction, string overrideIdentifier = null, 
            Func<string> extraInfo = null, SelectionType selectionType = SelectionType.SelectTarget,
            Func<DealDamageAction, IEnumerator> addStatusEffect = null,
            List<DealDamageAction> storedResultsAction = null, CardSource cardSource = null)
            : this(gameController, hero, choices, isOptional, allowAutoDecide,
            additionalCriteria, damageSource,
            0, damageType, isIrreducible,
            dynamicNumberOfTimes, gameAction, followUpDamageInformation, dynamicFollowUpDamageInformation,
            selectEvenIfCannotPerformAction, overrideIdentifier, extraInfo, selectionType, addStatusEffect,
            storedResultsAction, cardSource)
        {
            // The chained call set Amount to 0. Resetting it to null leaves the delegate as the
            // only source of the amount. Example: a delegate returning 3 makes DynamicAmount
            // return 3 for each target, while Amount reads null.
            _dynamicAmount = dynamicAmount;
            Amount = null;
        }

        public int? Amount { get; set; }
        /// <summary>
        /// Returns the stored delegate when there is one. Otherwise a non-null Amount is wrapped in
        /// a delegate that ignores the target and reads Amount when it is called, so later changes
        /// to Amount show through. With neither, it returns null.
        /// </summary>
        public Func<Card, int?> DynamicAmount
        {
            get
            {
                if (_dynamicAmount == null)
                {
                    if (Amount.HasValue)
                    {
                        return delegate (Card target)
                        {
                            return Amount.Value;

                        };
                    }
                }
                return _dynamicAmount;
            }
        }
        public DamageSource DamageSource { get; set; }
        public DamageType? DamageType { get; set; }
        public bool IsIrreducible { get; set; }
        public Func<DealDamageAction, IEnumerator> AddStatusEffect { get; set; }
        public List<DealDamageAction> StoredResultsAction { get; set; }
        public Func<Card, int?> DynamicNumberOfTimes { get; private set; }
        public IEnumerable<DealDamageAction> FollowUpDamageInformation { get; set; }
        public Func<Card, IEnumerable<DealDamageAction>> DynamicFollowUpDamageInformation { get; set; }

        /// <summary>
        /// Builds a new DealDamageAction on every read, with no target set. It returns null when
        /// DamageType is unset or no amount is known.
        /// </summary>
        public DealDamageAction DealDamageAction
        {
            get
            {
                // DynamicAmount is non-null whenever Amount has a value, so this branch also
                // covers fixed amounts; DamageType is checked before its Value is read.
                if (DynamicAmount != null && DamageType != null)
                {
                    return new DealDamageAction(CardSource, DamageSource, null, DynamicAmount, DamageType.Value, IsIrreducible, AddStatusEffect, StoredResultsAction);
                }
                else if (Amount != null && DamageType != null)
                {
                    return new DealDamageAction(CardSource, DamageSource, null, Amount.Value, DamageType.Value, IsIrreducible, AddStatusEffect, StoredResultsAction);
                }
                return null;
            }
        }

        public bool SelectEvenIfCannotPerformAction { get; set; }

        /// <summary>
        /// Runs after the base handling of the index. For a DealDamageSelf selection, it replaces
        /// DamageSource with the selected card, so later DealDamageAction reads use that card as
        /// the source.
        /// </summary>
        public override void ChooseIndex(int index)
        {
            base.ChooseIndex(index);
            if (SelectionType == SelectionType.DealDamageSelf)
            {
                DamageSource = new DamageSource(GameController, SelectedCard);
            }
        }

    }
}
