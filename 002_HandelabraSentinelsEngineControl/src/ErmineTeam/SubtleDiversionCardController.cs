using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.ErmineTeam
{
    public class SubtleDiversionCardController : CardController
    {
        public SubtleDiversionCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // The per-turn flag key below drives both the redirect and this status text, so the
            // two must stay the same string.
            SpecialStringMaker.ShowIfElseSpecialString(() => HasBeenSetToTrueThisTurn(WouldBeDealtDamage)
                , () => this.Card.Title + " can no longer redirect damage this turn."
                , () => this.Card.Title + " has not yet redirected damage this turn.").Condition = () => this.Card.IsInPlayAndHasGameText;
            SpecialStringMaker.ShowHeroTargetWithHighestHP();
        }
        private const string WouldBeDealtDamage = "WouldBeDealtDamage";
        public override void AddTriggers()
        {
            // The first time per turn that this villain would be dealt damage, 
            // redirect that damage to the hero target with the highest hp.
            AddFirstTimePerTurnRedirectTrigger(dd => dd.Target == CharacterCard, WouldBeDealtDamage, TargetType.HighestHP, hToCheck => hToCheck.IsHero);
        }
    }

}
