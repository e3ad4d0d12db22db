using System;
using System.Reflection;

namespace Handelabra.Sentinels.Engine.Model
{
    /// <summary>
    /// Determines whether an integer value matches the criteria
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    [Serializable]
    public class NumberCriteria : ICriteria<int>
    {
        public NumberCriteria()
        {
        }

        /// <summary>
        /// Determines whether this object has any non-null criteria set
        /// </summary>
        public bool HasCriteria { get { return this.EqualTo.HasValue || this.GreaterThan.HasValue || this.LessThan.HasValue; } }

        /// <summary>
        /// Equal only when all three bounds match, with null matching null.
        /// </summary>
        public bool IsSameAs(NumberCriteria other)
        {
            if (EqualTo == other.EqualTo && GreaterThan == other.GreaterThan && LessThan == other.LessThan)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The number must equal this value (if set).
        /// </summary>
        [Obfuscation(Exclude = true)]
        public int? EqualTo { get; set; }

        /// <summary>
        /// The number must be greater than this value (if set).
        /// </summary>
        [Obfuscation(Exclude = true)]
        public int? GreaterThan { get; set; }

        /// <summary>
        /// The number must be less than this value (if set).
        /// </summary>
        [Obfuscation(Exclude = true)]
        public int? LessThan { get; set; }




        /// <summary>
        /// Any bound that matches is enough, since they are combined with OR rather than AND. For
        /// example, with GreaterThan 5 and LessThan 2, both 1 and 7 match but 3 does not. With no
        /// bounds set, every number matches.
        /// </summary>
        public Func<int,bool> GetExpression()
        {
            return delegate(int number)
            {
                if (HasCriteria)
                {
                    if (EqualTo != null && number == EqualTo)
                    {
                        return true;
                    }
                    if (GreaterThan != null && number > GreaterThan)
                    {
                        return true;
                    }
                    if (LessThan != null && number < LessThan)
                    {
                        return true;
                    }

                    return false;
                }
                return true;
            };
        }

        /// <summary>
        /// Only one bound is described. EqualTo comes first, then GreaterThan, then LessThan, even
        /// when several are set. With no bounds the result is an empty string.
        /// </summary>
        public override string ToString()
        {
            string result = "";
            if (HasCriteria)
            {
                result = "Number is";
                if (EqualTo.HasValue)
                {
                    result += " equal to " + EqualTo.Value;
                }
                else if (GreaterThan.HasValue)
                {
                    result += " greater than " + GreaterThan.Value;
                }
                else if (LessThan.HasValue)
                {
                    result += " less than " + LessThan.Value;
                }
                result += ".";
            }
            return result;
        }

    }
}
