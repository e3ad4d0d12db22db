/*
 * Criteria over one value: a has-criteria flag and a predicate.
 */
using System;

namespace Handelabra.Sentinels.Engine.Model
{
    public interface ICriteria<T>
    {
        bool HasCriteria { get; }
        Func<T, bool> GetExpression();
    }
}
