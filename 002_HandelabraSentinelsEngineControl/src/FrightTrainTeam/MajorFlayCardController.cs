using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.FrightTrainTeam
{
    public class MajorFlayCardController : CardController
    {
        public MajorFlayCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // Registers with the engine so AskIfCardIsIndestructible is checked while this card is
            // in play.
            AddThisCardControllerToList(CardControllerListType.MakesIndestructible);
            // Useful to see what the dealt damage will be.
            this.SpecialStringMaker.ShowHeroTargetWithHighestHP();
        }

        public override void AddTriggers()
        {
            // At the end of your turn, this card deals the hero target with the highest HP 2 lightning damage.
            AddDealDamageAtEndOfTurnTrigger(TurnTaker, Card, c => c.IsHero, TargetType.HighestHP, 2, DamageType.Lightning, false, false, 1, 1);
        }

        // If The Visionary is active, villain ongoing cards cannot be destroyed.
        public override bool AskIfCardIsIndestructible(Card card)
        {
            // Covers every villain ongoing card, this one included, but only while The Visionary
            // is active.
            if (IsHeroActiveInThisGame("TheVisionaryCharacter") && card.IsVillain && card.IsOngoing)
            {
                return true;
            }
            return false;
        }
    }
}
