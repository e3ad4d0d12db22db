/*
 * Once per turn, when an environment target would deal damage to Knyfe's character card, redirects
 * that damage to the villain target with the highest HP. The constructor adds a status line while
 * the card is in play, showing whether the once-per-turn redirect has already been used this turn.
 */
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Knyfe
{
    public class InfiltrateAndObfuscateCardController : CardController
    {
        public InfiltrateAndObfuscateCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowIfElseSpecialString(
                () => HasBeenSetToTrueThisTurn(WouldBeDealtDamage),
                () => Card.Title + " can no longer be used this turn.",
                () => Card.Title + " has not yet been used this turn.")
                .Condition = () => Card.IsInPlayAndHasGameText;

            SpecialStringMaker.ShowVillainTargetWithHighestHPIfNotVillain(2, 1);
        }

        public override void AddTriggers()
        {
            // The WouldBeDealtDamage key is set once the redirect fires, and the status line
            // checks that same key. Damage is redirected only when its source is an environment
            // card that is also a target.
            AddFirstTimePerTurnRedirectTrigger(dd => dd.Target == CharacterCard && dd.DamageSource.IsEnvironment && dd.DamageSource.IsTarget,
                WouldBeDealtDamage, TargetType.HighestHP, c => IsVillain(c), 2, true);
        }

        private const string WouldBeDealtDamage = "KnyfeWouldBeDealtDamage";
    }
}
