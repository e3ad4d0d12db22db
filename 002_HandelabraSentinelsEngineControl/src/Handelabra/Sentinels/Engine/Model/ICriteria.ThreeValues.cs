/*
 * Criteria over three values: a has-criteria flag and a predicate.
 */
using System;

namespace Handelabra.Sentinels.Engine.Model
{
    public interface ICriteria<T, U, V>
    {
        bool HasCriteria { get; }
        Func<T, U, V, bool> GetExpression();
    }
}
