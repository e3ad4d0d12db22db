/*
 * A before-damage trigger that also carries the set of damage types a dealt damage may be changed
 * to. The constructor always registers it with Before timing. It stores the given types, or a
 * default enumerable from GenericEnumerationExtensions when none are passed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class ChangeDamageTypeTrigger : Trigger<DealDamageAction>
    {
        public IEnumerable<DamageType> PossibleDamageTypes
        {
            get;
            set;
        }

        /// <summary>
        /// Counts the sequence on every read. With two or more possible types the trigger offers a
        /// choice, and with exactly one it does not.
        /// </summary>
        public bool IsDecisionBetweenTypes
        {
            get
            {
                return PossibleDamageTypes.Count() > 1;
            }
        }

        public ChangeDamageTypeTrigger(GameController gameController, Func<DealDamageAction, bool> criteria,
            Func<DealDamageAction, IEnumerator> response,
            IEnumerable<TriggerType> types, IEnumerable<DamageType> possibleDamageTypes, CardSource cardSource, IEnumerable<ActionDescription> actionDescriptions = null, bool isConditional = false, bool requireActionSuccess = true)
            : base(gameController, criteria, response, types, TriggerTiming.Before, cardSource, actionDescriptions, isConditional, requireActionSuccess)
        {
            // A null list is not stored. The default enumerable is used in its place.
            if (possibleDamageTypes != null)
            {
                PossibleDamageTypes = possibleDamageTypes;
            }
            else
            {
                PossibleDamageTypes = GenericEnumerationExtensions.GetEnumerable<DamageType>();
            }
        }
    }
}
