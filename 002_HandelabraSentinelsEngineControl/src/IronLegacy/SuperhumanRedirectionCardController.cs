using Handelabra;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.IronLegacy
{
    public class SuperhumanRedirectionCardController : Handelabra.Sentinels.Engine.Controller.CardController
    {
        /// <summary>
        /// A per-turn card property key. It resets each turn and also drives the status string.
        /// </summary>
        private const string WouldBeDealtDamage = "IronLegacyWouldBeDealtDamage";

        public SuperhumanRedirectionCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // The status text is shown only while the card is in play with its game text active.
            base.SpecialStringMaker.ShowIfElseSpecialString(() => base.HasBeenSetToTrueThisTurn(WouldBeDealtDamage, null), () => base.Card.Title + " can no longer redirect damage this turn.", () => base.Card.Title + " has not yet redirected damage this turn.", null).Condition = (()=>base.Card.IsInPlayAndHasGameText);
            base.SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 1);
        }

        public override void AddTriggers()
        {
            /*According to the FAQ on http://boardgamegeek.com/thread/815969/superhuman-redirection-question:
             * "No, she can only redirect a single instance of damage that would normally be DEALT to Sentinel Prime each turn."
             * This means that this player will only ever have Superhuman Redirection as an option once per turn, and therefore will
             * only have it that one time ever eligible to prevent damage. */
            this.AddFirstTimePerTurnRedirectTrigger((DealDamageAction dd) => dd.Target == this.CharacterCard && dd.Amount >= 5, WouldBeDealtDamage, TargetType.HighestHP, (Card c) => c.IsHero, 1, false);
        }
    }
}
