/*
 * Adds a requested number of tokens to one pool and records how many were really added. That count
 * comes from comparing the pool's value before and after AddTokens, so any cap the pool applies
 * shows up in the result. The log notes when the maximum is reached, and the pretend path only
 * logs and leaves the pool unchanged.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class AddTokensToPoolAction : ModifyTokensAction
    {
        /// <summary>
        /// The requested count; the pool may end up accepting fewer.
        /// </summary>
        public int NumberOfTokensToAdd { get; private set; }

        /// <summary>
        /// Stays 0 when the pool is null or already full, because those paths never set it.
        /// </summary>
        public int NumberOfTokensActuallyAdded { get; private set; }

        public AddTokensToPoolAction(GameController gameController, TokenPool pool, int numberOfTokens)
            : base(gameController, pool)
        {
            NumberOfTokensToAdd = numberOfTokens;
        }

        public AddTokensToPoolAction(CardSource cardSource, TokenPool pool, int numberOfTokens) 
            : this (cardSource.GameController, pool, numberOfTokens)
        {
            this.CardSource = cardSource;
        }

        protected override IEnumerator DoActionOnSuccess()
        {
            if (TokenPool != null)
            {
                // A pool already at its maximum is left alone and nothing is counted as added.
                if (TokenPool.MaximumValue != null && TokenPool.CurrentValue == TokenPool.MaximumValue.Value)
                    Log.Debug(LogName.Game, TokenPool.Name + " already has the maximum number of tokens (" + TokenPool.MaximumValue.Value + ").");
                else
                {
                    int tokensBefore = TokenPool.CurrentValue;
                    TokenPool.AddTokens(NumberOfTokensToAdd);
                    // For example, with maximum 5 and current value 3, adding 4 gives 2 here if
                    // AddTokens stops at the maximum, and the "up to its maximum" message is
                    // logged.
                    NumberOfTokensActuallyAdded = TokenPool.CurrentValue - tokensBefore;

                    string tokenWord = NumberOfTokensActuallyAdded == 1 ? "token" : "tokens";

                    if (TokenPool.MaximumValue != null && TokenPool.CurrentValue == TokenPool.MaximumValue.Value)
                        Log.Debug(LogName.Game, $"{SourceString} adds {NumberOfTokensActuallyAdded} {tokenWord} to {TokenPool.Name}, up to its maximum number.");
                    else
                        Log.Debug(LogName.Game, $"{SourceString} adds {NumberOfTokensActuallyAdded} {tokenWord} to {TokenPool.Name}.");
                }
            }
            else
                Log.Warning("AddTokensToPool called with null TokenPool!");

            yield return null;
            yield break;
        }

        protected override IEnumerator DoPretendAction()
        {
            // Reports the requested count, not a measured one, because a pretend run changes no
            // tokens.
            Log.Debug(LogName.Simulation, $"PRETEND: {SourceString} causes adds {NumberOfTokensToAdd} to the {TokenPool.Name} pool.");
            yield return null;
        }
    }
}
