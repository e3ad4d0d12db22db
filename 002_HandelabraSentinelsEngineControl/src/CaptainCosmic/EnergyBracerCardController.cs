/*
 * A construct next to an active hero character card that reduces damage to that card by 1. The
 * neighbour is looked up on every damage check, so the reduction follows whichever card it sits
 * beside at that moment.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.CaptainCosmic
{
    public class EnergyBracerCardController : ConstructCardController
    {
        public EnergyBracerCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController, new LinqCardCriteria(c => c.IsHeroCharacterCard && !c.IsIncapacitatedOrOutOfGame, "hero character"))
        {
        }

        public override void AddTriggers()
        {
            AddReduceDamageTrigger((Card c) => c == GetCardThisCardIsNextTo(), 1);
        }
    }
}
