/*
 * Filters damage types. AddType builds a list of types, and invertTypes decides whether
 * GetExpression accepts those types or every type except them. ToString and DamageString turn the
 * same settings into words, such as a type list followed by " damage".
 */
using System;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra;
using System.Reflection;

namespace Handelabra.Sentinels.Engine.Model
{
    // Holds the details of what types of attacks a power can inflict.
    // It's possible to make exclusions, which is why the word "Prohibited" is used.
    [Serializable, Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class DamageTypeCriteria : ICriteria<DamageType>
    {
        [Obfuscation(Exclude = true)]
        private List<DamageType> _types;
        /// <summary>
        /// The list is exposed without a setter, so all changes go through AddType.
        /// </summary>
        public IEnumerable<DamageType> Types { get { return _types; } }

        [Obfuscation(Exclude = true)]
        public bool invertTypes;

        public DamageTypeCriteria()
        {
            // Start with the logical statement that "No damage types are present, and types are not inverted."
            invertTypes = false;
            _types = new List<DamageType>();
        }

        public bool HasCriteria
        {
            get
            {
                return _types.Count > 0;
            }
        }

        public bool IsSameAs(DamageTypeCriteria other)
        {
            return Types.AreSame(other.Types) && invertTypes == other.invertTypes;
        }

        /// <summary>
        /// Duplicates are kept, and they change neither matching nor HasCriteria.
        /// </summary>
        public void AddType(DamageType type)
        {            
            _types.Add(type);
        }

        /// <summary>
        /// With no types, every damage type passes. Otherwise the result is true when damageType is
        /// one of the types, or, with invertTypes, when it is none of them. Example: with types
        /// {A}, A passes and B fails; when inverted, A fails and B passes.
        /// </summary>
        public Func<DamageType, bool> GetExpression()
        {
            return (DamageType damageType) =>
            {
                if (_types.Count > 0)
                { 
                    bool condition = false;
                    foreach (DamageType type in _types)
                    {
                        if (invertTypes)
                        {
                            condition = !_types.Contains(damageType);
                        }
                        else
                        {
                            condition = condition || damageType == type;
                        }
                    }
                    return condition;
                }
                return true;
            };
        }

        public override string ToString()
        {
            string text = "";

            if (_types.Count > 0)
            {
                if (invertTypes)
                {
                    // Inverted lists put "non-" before every type, joined by " and non-".
                    text = "non-" + _types.ToRecursiveString(" and non-");
                }
                else
                {
                    text = _types.ToRecursiveString(" and ");
                }
            }

            return text;
        }

        /// <summary>
        /// Falls back to plain "damage" when no types are set.
        /// </summary>
        public string DamageString()
        {
            if (ToString() == "")
            {
                return "damage";
            }
            else
            {
                return ToString() + " damage";
            }           
        }
    }
}
