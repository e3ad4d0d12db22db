using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.KaargraWarfang
{
    /// <summary>
    /// Minion that protects other villains by drawing the first hit each turn, and strikes the
    /// strongest hero target.
    /// </summary>
    public class ProvocatorTarnisCardController : CardController
    {
        private const string FirstTimeRedirect = "FirstTimeRedirect";

        public ProvocatorTarnisCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // The status text is shown only while this card is in play with its game text active.
            SpecialStringMaker.ShowIfElseSpecialString(() => HasBeenSetToTrueThisTurn(FirstTimeRedirect), () => Card.Title + " can no longer redirect damage this turn.", () => Card.Title + " has not yet redirected damage this turn.").Condition = () => Card.IsInPlayAndHasGameText;
            // Show the HERO target with the highest HP
            SpecialStringMaker.ShowHeroTargetWithHighestHP();
        }

        const TargetType FriendlySource = TargetType.SelectTarget;

        public override void AddTriggers()
        {
            // The first time each turn a villain target other than this card would be dealt damage, redirect that damage to this card.
            AddFirstTimePerTurnRedirectTrigger((DealDamageAction dd) => dd.Target.IsVillain && dd.Target != Card, FirstTimeRedirect, FriendlySource, (Card c) => c == Card, 1);
            // At the end of this card's turn, this card deals the hero target with the highest HP 2 Melee damage.
            AddDealDamageAtEndOfTurnTrigger(TurnTaker, Card, (Card c) => c.IsHero, TargetType.HighestHP, 2, DamageType.Melee);
        }
    }
}
