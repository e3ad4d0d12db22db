/*
 * Collects the actions seen while previewing a single damage dealing. The first DealDamageAction
 * added becomes the action whose card source, source, target, amount and type are reported. Every
 * later action is listed in order unless it matches one listed at or before the latest redirect,
 * in which case that earlier entry's counter is bumped instead. Each listed action is stamped with
 * the redirect count at the moment it was listed. Callers use these stamps to ask whether an
 * action dropped away after a redirect, whether it belongs to a redirecting card, and whether a
 * redirect depends on it.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    //!< Simple class for returning the result of possible damage
    public class DamagePreviewResult
    {
        public bool IsResultKnowable { get; set; }
        public bool DoesOrderAffectOutcome { get; set; }
        public CardSource CardSource { get { return DealDamageAction.CardSource; } }
        public DamageSource DamageSource { get { return DealDamageAction.DamageSource;} }
        public Handelabra.Sentinels.Engine.Model.Card Target { get { return DealDamageAction.Target;} }
        /// <summary>
        /// Negative totals show as zero: 2 damage reduced by 3 leaves the action at -1 but reports
        /// 0.
        /// </summary>
        public int? Amount { get { return Math.Max(0, DealDamageAction.Amount); } }
        public Model.DamageType? DamageType 
        {
            get 
            { 
                if (!DealDamageAction.UnknownDamageType)
                {
                    return DealDamageAction.DamageType;
                }
                return null;
            }
        }

        public DealDamageAction DealDamageAction { get; private set; }
        public List<GameAction> OrderedGameActions { get; private set; }
        /// <summary>
        /// Maps each listed action to the redirect count when it was listed, plus one for every
        /// later duplicate of it.
        /// </summary>
        private Dictionary<GameAction, int> GameActionDuplicates { get; set; }

        private int NumberOfRedirects { get; set; }

        public DamagePreviewResult()
        {
            OrderedGameActions = new List<GameAction>();
            IsResultKnowable = true;
            NumberOfRedirects = 0;
            GameActionDuplicates = new Dictionary<GameAction, int>();
        }

        public void AddAction(GameAction action)
        {
            // Only the first DealDamageAction is taken as the reported action; later ones go
            // through duplicate handling like any other action.
            if (action is DealDamageAction && DealDamageAction == null)
            {
                DealDamageAction = (DealDamageAction)action;
            }
            else 
            {
                if (!IsDuplicate(action))
                {
                    if (action is RedirectDamageAction)
                    {
                        // Important to increment number of redirects before adding to list
                        NumberOfRedirects++;
                    }
                    OrderedGameActions.Add(action);
                    // A redirect is stamped with the count that already includes itself.
                    GameActionDuplicates.Add(action, NumberOfRedirects);
                }
                else
                {
                    // Looks up the same match again to bump its counter.
                    GameActionDuplicates[GetDuplicate(action)]++;
                }
            }
        }

        /// <summary>
        /// Example: a reduction listed first is stamped 0, and a redirect then raises the count to
        /// 1. If the same reduction arrives again after the redirect, it matches and its stamp
        /// becomes 1, so it is not removed. If it never arrives again, 0 is less than 1, so it
        /// counts as removed.
        /// </summary>
        public bool IsActionRemovedAfterRedirect(GameAction action)
        {
            return !IsTransientRedirect(action)
                   && ((GameActionDuplicates.ContainsKey(action) && GameActionDuplicates[action] < NumberOfRedirects))
                   && NumberOfRedirects > 0;
        }

        /// <summary>
        /// An action is transient if it is itself a redirect, or if its card is the card of some
        /// listed redirect. Actions without a CardSource are never transient.
        /// </summary>
        public bool IsTransientRedirect(GameAction action)
        {
            if (action.CardSource != null)
            {
                return (action is RedirectDamageAction)
                        || (OrderedGameActions.Where(a => a is RedirectDamageAction && a.CardSource != null)
                                             .Select(a => a.CardSource.Card).Contains(action.CardSource.Card));
            }
            else return false;
        }

        /// <summary>
        /// Only the first listed redirect that has a controller is asked, and its answer is
        /// returned even when false; later redirects are not consulted.
        /// </summary>
        public bool IsActionConditionForRedirect(GameAction action)
        {
            foreach(GameAction a in OrderedGameActions.Where(a => a is RedirectDamageAction))
            {
                if (a.CardSource != null && a.CardSource.CardController != null)
                {
                    return a.CardSource.CardController.IsActionConditionForRedirect(action);
                }
            }
            return false;
        }

        private bool IsDuplicate(GameAction action)
        {
            return GetDuplicate(action) != null;
        }

        /// <summary>
        /// Searches from the latest redirect back to the start of the list, stopping at the nearest
        /// match. With no redirect, startIndex stays -1 and nothing is a duplicate. Actions listed
        /// after the latest redirect are never matched. A match needs the same runtime type;
        /// increases must also agree on the nemesis flag and amount, and reductions on amount.
        /// </summary>
        private GameAction GetDuplicate(GameAction action)
        {
            GameAction duplicate = null;
            var lastRedirect = OrderedGameActions.Where(ga => ga is RedirectDamageAction).LastOrDefault();
            int startIndex = -1;
            if (lastRedirect != null)
            {
                startIndex = OrderedGameActions.IndexOf(lastRedirect);
            }
            for (int i = startIndex; i >= 0 && duplicate == null; i--)
            {
                GameAction potentialDuplicate = OrderedGameActions.ElementAt(i);
                // A sourceless action matches any listed action of the same kind; a listed action
                // with no CardSource matches only sourceless actions.
                if (action.CardSource == null || (potentialDuplicate.CardSource != null && action.CardSource.Card == potentialDuplicate.CardSource.Card))
                {
                    // Make sure they are the same type
                    if (action.GetType() == potentialDuplicate.GetType())
                    {
                        // Distinguish increase actions by their values
                        if (action is IncreaseDamageAction && potentialDuplicate is IncreaseDamageAction)
                        {
                            IncreaseDamageAction idaDuplicate = potentialDuplicate as IncreaseDamageAction;
                            IncreaseDamageAction idaAction = action as IncreaseDamageAction;
                            if (idaDuplicate.IsNemesisEffect == idaAction.IsNemesisEffect)
                            {
                                if ((action as IncreaseDamageAction).AmountToIncrease == ((IncreaseDamageAction)potentialDuplicate).AmountToIncrease)
                                {
                                    duplicate = potentialDuplicate;
                                }
                            }
                        }
                        else if (action is ReduceDamageAction && potentialDuplicate is ReduceDamageAction)
                        {
                            // Figure out how much is being reduced
                            if ((action as ReduceDamageAction).AmountToReduce == ((ReduceDamageAction)potentialDuplicate).AmountToReduce)
                            {
                                duplicate = potentialDuplicate;
                            }
                        }
                        // No other actions need to be uniquely identifiable
                        else
                        {
                            duplicate = potentialDuplicate;
                        }
                    }
                }
            }

            return duplicate;
        }
    }
}
