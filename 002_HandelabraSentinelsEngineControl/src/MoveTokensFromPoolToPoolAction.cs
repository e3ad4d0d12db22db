/*
 * Moves tokens from one pool to another. The destination is kept in the inherited TokenPool and
 * exposed as ToTokenPool. Tokens are taken from the source first, and only the number that
 * actually left it is added to the destination, so the source's limits decide how many move.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class MoveTokensFromPoolToPoolAction : ModifyTokensAction
    {
        public TokenPool FromTokenPool { get; private set; }

        /// <summary>
        /// Alias for the base TokenPool, so code that reads TokenPool on the base class sees the
        /// destination.
        /// </summary>
        public TokenPool ToTokenPool
        {
            get
            {
                return TokenPool;
            }
            private set
            {
                TokenPool = value;
            }
        }

        public int NumberOfTokensToMove { get; private set; }

        public int NumberOfTokensActuallyMoved { get; private set; }

        public MoveTokensFromPoolToPoolAction(GameController gameController, TokenPool fromPool, TokenPool toPool, int numberOfTokens) : base(gameController, toPool)
        {
            FromTokenPool = fromPool;
            NumberOfTokensToMove = numberOfTokens;
        }

        public MoveTokensFromPoolToPoolAction(CardSource cardSource, TokenPool fromPool, TokenPool toPool, int numberOfTokens)
            : this(cardSource.GameController, fromPool, toPool, numberOfTokens)
        {
            this.CardSource = cardSource;
        }

        protected override IEnumerator DoActionOnSuccess()
        {
            // If either pool is null, nothing moves and NumberOfTokensActuallyMoved stays 0.
            if (FromTokenPool != null && ToTokenPool != null)
            {
                int tokensBefore = FromTokenPool.CurrentValue;
                FromTokenPool.RemoveTokens(NumberOfTokensToMove);
                // For example, if the source holds 2, 5 are requested and RemoveTokens stops at a
                // minimum of 0, this is 2, and 2 are added below.
                NumberOfTokensActuallyMoved = tokensBefore - FromTokenPool.CurrentValue;

                ToTokenPool.AddTokens(NumberOfTokensActuallyMoved);

                string tokenWord = NumberOfTokensActuallyMoved == 1 ? "token" : "tokens";
                Log.Debug($"{SourceString} moved {NumberOfTokensActuallyMoved} {tokenWord} from {FromTokenPool.Name} (Total: {FromTokenPool.CurrentValue}) to {ToTokenPool.Name} (Total: {ToTokenPool.CurrentValue}).");
            }
            else
                Log.Warning("One of the token pools was null, so tokens could not be moved!");

            yield return null;
            yield break;
        }

        protected override IEnumerator DoPretendAction()
        {
            // Logs the requested count, because a pretend run changes neither pool.
            Log.Debug(LogName.Game, $"PRETEND: {SourceString} moves {NumberOfTokensToMove} tokens from {FromTokenPool.Name} to {ToTokenPool.Name}.");

            yield return null;
        }
    }
}
