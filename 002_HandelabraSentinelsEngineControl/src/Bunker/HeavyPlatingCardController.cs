/*
 * Reduces by 1 the damage dealt to this hero's character card while this card's triggers are
 * active.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
namespace Handelabra.Sentinels.Engine.Controller.Bunker
{
    public class HeavyPlatingCardController : CardController
    {
        public HeavyPlatingCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // Only the character card qualifies, so other hero targets take full damage.
            AddReduceDamageTrigger((Card c) => c == CharacterCard, 1);
        }
    }
}
