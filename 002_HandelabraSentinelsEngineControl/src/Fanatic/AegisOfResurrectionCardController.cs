/*
 * Keeps Fanatic's character card from being reduced to 0 HP by adding a trigger that restores it
 * to 10 HP whenever its HP would drop to 0 or below.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.Fanatic
{
    public class AegisOfResurrectionCardController : CardController
    {
        public AegisOfResurrectionCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            //When Fanatic would be reduced to 0 HP, she regains 10 HP instead.
            AddWhenHPDropsToZeroOrBelowRestoreHPTriggers(() => this.CharacterCard, () => 10, true);
        }
    }
}
