/*
 * Lets the hero redirect one hit of 1 or 2 damage on its character card per turn to a target the
 * player selects. The trigger and Play share the per-turn card property named by REDIRECTED_KEY,
 * which the status text also reads.
 */
using System.Collections;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.MrFixer
{
    public class DrivingMantisCardController : StyleCardController
    {
        /// <summary>
        /// The first-time-per-turn redirect trigger and the status text both read this per-turn
        /// card property, so they share one "used this turn" state.
        /// </summary>
        public const string REDIRECTED_KEY = "RedirectOpportunityPresented";

        public DrivingMantisCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // The status text is shown only while the card is in play with game text.
            SpecialStringMaker.ShowIfElseSpecialString(() => HasBeenSetToTrueThisTurn(REDIRECTED_KEY), () => Card.Title + " can no longer be used this turn.", () => Card.Title + " has not yet been used this turn.").Condition = () => Card.IsInPlayAndHasGameText;
        }

        public override IEnumerator Play()
        {
            // If the character card already took 1 or 2 damage earlier this turn, the key is set
            // now, so the redirect counts as already used for this turn.
            if (HasBeenDealtDamageThisTurn((DealDamageJournalEntry e) => e.TargetCard == CharacterCard && e.Amount > 0 && e.Amount <= 2))
            {
                SetCardPropertyToTrueIfRealAction(REDIRECTED_KEY);
            }

            IEnumerator coroutine = base.Play();
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
            }
            yield break;
        }

        public override void AddTriggers()
        {
            // Only hits of exactly 1 or 2 damage on the character card qualify: a hit of 3 or of 0
            // does not fire, and the selected target may be any card.
            AddFirstTimePerTurnRedirectTrigger((DealDamageAction dd) => dd.Target == CharacterCard && dd.Amount > 0 && dd.Amount <= 2, REDIRECTED_KEY, TargetType.SelectTarget, (Card c) => true);
        }

        private IEnumerator RedirectThisDamageResponse(DealDamageAction dd)
        {
            // The key is set before the player chooses, so the redirect is spent even if the
            // optional redirect is declined.
            SetCardPropertyToTrueIfRealAction(REDIRECTED_KEY);

            IEnumerator coroutine = SelectTargetAndRedirectDamage(dd, (Card c) => true, optional: true);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
            }
        }
    }
}
