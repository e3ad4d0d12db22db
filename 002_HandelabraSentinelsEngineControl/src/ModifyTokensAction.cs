/*
 * Base for token actions. It holds the pool the action changes, and the move action reuses that
 * pool as its destination.
 */
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public abstract class ModifyTokensAction : GameAction
    {
        public TokenPool TokenPool { get; protected set; }

        public ModifyTokensAction(GameController gameController, TokenPool pool) : base(gameController)
        {
            TokenPool = pool;
        }

        public ModifyTokensAction(CardSource cardSource, TokenPool pool)
            : this(cardSource.GameController, pool)
        {
            this.CardSource = cardSource;
        }
    }
}
