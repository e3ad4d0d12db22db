/*
 * Removes a requested number of tokens from one pool and records how many really left it. That
 * count comes from the pool's value before and after RemoveTokens, so any floor the pool applies
 * shows up in the result. The log notes when the minimum is reached, and the pretend path only
 * logs.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class RemoveTokensFromPoolAction : ModifyTokensAction
    {
        /// <summary>
        /// The requested count; the pool may give up fewer.
        /// </summary>
        public int NumberOfTokensToRemove { get; private set; }

        /// <summary>
        /// Stays 0 when the pool is null or already at its minimum, because those paths never set
        /// it.
        /// </summary>
        public int NumberOfTokensActuallyRemoved { get; private set; }

        public RemoveTokensFromPoolAction(GameController gameController, TokenPool pool, int numberOfTokens) : base(gameController, pool) {
            NumberOfTokensToRemove = numberOfTokens;
        }

        public RemoveTokensFromPoolAction(CardSource cardSource, TokenPool pool, int numberOfTokens)
            : this(cardSource.GameController, pool, numberOfTokens)
        {
            this.CardSource = cardSource;
        }

        protected override IEnumerator DoActionOnSuccess()
        {

            if (TokenPool != null)
            {
                // A pool already at its minimum is left alone and nothing is counted as removed.
                if (TokenPool.MinimumValue != null && TokenPool.CurrentValue == TokenPool.MinimumValue.Value)
                    Log.Debug(LogName.Game, TokenPool.Name + " already has the minimum number of tokens (" + TokenPool.MinimumValue.Value + ").");
                else
                {
                    int tokensBefore = TokenPool.CurrentValue;
                    TokenPool.RemoveTokens(NumberOfTokensToRemove);
                    // For example, with minimum 0 and current value 2, removing 5 gives 2 here if
                    // RemoveTokens stops at the minimum, and the "down to its minimum" message
                    // follows.
                    NumberOfTokensActuallyRemoved = tokensBefore - TokenPool.CurrentValue;

                    string tokenWord = NumberOfTokensActuallyRemoved == 1 ? "token" : "tokens";

                    if (TokenPool.MinimumValue != null && TokenPool.CurrentValue == TokenPool.MinimumValue.Value)
                        Log.Debug(LogName.Game, $"{SourceString} removes {NumberOfTokensActuallyRemoved} {tokenWord} from {TokenPool.Name}, down to its minimum number.");
                    else
                        Log.Debug(LogName.Game, $"{SourceString} removes {NumberOfTokensActuallyRemoved} {tokenWord} from {TokenPool.Name}.");
                }
            }
            else
                Log.Warning("RemoveTokensFromPool called with null TokenPool!");

            yield return null;
            yield break;
        }

        protected override IEnumerator DoPretendAction()
        {
            // Reads CardWithTokenPool.Title, so the pool needs an owning card. It reports the
            // requested count because nothing changes in a pretend run.
            Log.Debug(LogName.Simulation, $"PRETEND: {SourceString} causes {TokenPool.CardWithTokenPool.Title} to remove {NumberOfTokensToRemove} from the {TokenPool.Name} pool.");
            yield return null;
        }
    }
}
