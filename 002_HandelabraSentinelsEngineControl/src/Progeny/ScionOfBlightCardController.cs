/*
 * Scion that deals toxic damage on entry. While it is in play, the first time each turn the
 * villain character card is dealt damage, a hero is chosen to discard a card. A per-turn card
 * property records that this response has been used, and the entry step sets it early if the
 * character was already damaged this turn.
 */
using System.Collections;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Progeny
{
    public class ScionOfBlightCardController : ProgenyScionCardController
    {
        /// <summary>
        /// Key of the per-turn flag that is read by the trigger and the status string and set by
        /// the play step and the response.
        /// </summary>
        public const string FirstTimeDealtDamage = "FirstTimeDealtDamage";

        public ScionOfBlightCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // The status text is only shown while this card is in play with game text.
            base.SpecialStringMaker.ShowIfElseSpecialString(() => this.HasBeenSetToTrueThisTurn("FirstTimeDealtDamage", null), () => CharacterCard.Title + " has already been dealt damage this turn.", () => CharacterCard.Title + " has not yet been dealt damage this turn.", null).Condition = () => this.Card.IsInPlayAndHasGameText;
            this.DamageType = DamageType.Toxic;
        }

        public override IEnumerator ProgenyScionPlay()
        {
            // If the character was damaged before this scion entered, the flag is set here. A
            // later hit that turn then does not count as the first.
            if (base.HasBeenDealtDamageThisTurn(this.CharacterCard))
            {
                base.SetCardPropertyToTrueIfRealAction("FirstTimeDealtDamage", null);
            }
            yield return null;
        }

        public override void AddTriggers()
        {
            // Fires after damage, only when damage was actually dealt to the villain character
            // card and the flag is still unset.
            base.AddTrigger<DealDamageAction>((DealDamageAction dd) => dd.Target == this.CharacterCard && !this.HasBeenSetToTrueThisTurn("FirstTimeDealtDamage", null) && dd.DidDealDamage, (DealDamageAction dd) => this.DiscardCardResponse(dd), TriggerType.DiscardCard, TriggerTiming.After, ActionDescription.Unspecified, false, true, null, false, null, null);
        }

        private IEnumerator DiscardCardResponse(DealDamageAction dd)
        {
            // The flag is set before the discard, so further damage in the same turn does not
            // trigger another discard.
            base.SetCardPropertyToTrueIfRealAction("FirstTimeDealtDamage", null);
            IEnumerator coroutine = base.SelectHeroToDiscardCard(this.DecisionMaker, false, false, false, null, null, null, null, null, SelectionType.DiscardCard);
            if (this.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            yield break;
        }
    }
}
