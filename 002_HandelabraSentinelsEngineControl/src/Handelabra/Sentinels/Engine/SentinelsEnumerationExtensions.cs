/*
 * Maps trigger types to the selection types that describe them. Unmapped trigger types give null,
 * so callers can tell when no selection type applies.
 */
using System;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine
{
    public static class SentinelsEnumerationExtensions
    {
        #region Extension Methods

        /// <summary>
        /// Convert a trigger type to a selection type
        /// </summary>
        public static SelectionType? ToSelectionType(this TriggerType triggerType)
        {
            switch (triggerType)
            {
                case TriggerType.SelectDamageType: return SelectionType.DamageType;
                case TriggerType.DealDamage: return SelectionType.DealDamage;
                case TriggerType.DestroyCard: return SelectionType.DestroyCard;
                case TriggerType.DiscardCard: return SelectionType.DiscardCard;
                case TriggerType.DrawCard: return SelectionType.DrawCard;
                case TriggerType.GainHP: return SelectionType.GainHP;
                case TriggerType.IncreaseDamage: return SelectionType.IncreaseDamage;
                case TriggerType.MoveCard: return SelectionType.MoveCard;
                case TriggerType.PlayCard: return SelectionType.PlayCard;
                case TriggerType.RedirectDamage: return SelectionType.RedirectDamage;
                // ReduceDamage maps to ReduceDamageTaken, not to a member with a matching name.
                case TriggerType.ReduceDamage: return SelectionType.ReduceDamageTaken;
                case TriggerType.SkipTurn: return SelectionType.SkipTurn;
                // ChangeDamageType and SelectDamageType both give DamageType, so this mapping
                // cannot be reversed to a single trigger type.
                case TriggerType.ChangeDamageType: return SelectionType.DamageType;
                case TriggerType.EnneadAnhkEffect: return SelectionType.EnneadAnkhEffect;
                case TriggerType.EnneadElementsEffect: return SelectionType.EnneadElementsEffect;
                case TriggerType.EnneadSunEffect: return SelectionType.EnneadSunEffect;
                // Any trigger type not listed above, for example one added to the enum later,
                // falls through to null, so callers must check HasValue before using the result.
                default:
                    return null;
            }
        }

        #endregion
    }
}
