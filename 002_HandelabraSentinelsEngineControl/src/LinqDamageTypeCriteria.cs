/*
 * Pairs a damage-type filter with a fixed text description; both are public fields set once by the
 * constructor.
 */
using System;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class LinqDamageTypeCriteria
    {
        public Func<DamageType, bool> Criteria;
        public string Description;

        public LinqDamageTypeCriteria(Func<DamageType, bool> criteria, string description)
        {
            Criteria = criteria;
            Description = description;
        }
    }
}
