/*
 * Abstract base for enter-play actions; it adds only constructors taking the controller directly
 * or from a card source.
 */
namespace Handelabra.Sentinels.Engine.Controller
{
    public abstract class EntersPlayAction : GameAction
    {
        public EntersPlayAction(GameController gameController)
            : base(gameController)
        {
        }

        public EntersPlayAction(CardSource cardSource)
            : this(cardSource.GameController)
        {
        }
    }
}
