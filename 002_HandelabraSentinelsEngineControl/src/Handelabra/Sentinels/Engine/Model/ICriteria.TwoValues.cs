/*
 * Criteria over two values: a has-criteria flag and a predicate.
 */
using System;

namespace Handelabra.Sentinels.Engine.Model
{
    public interface ICriteria<T, U>
    {
        bool HasCriteria { get; }
        Func<T, U, bool> GetExpression();
    }
}
