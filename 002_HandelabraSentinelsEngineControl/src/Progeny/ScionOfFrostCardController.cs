/*
 * Scion that deals cold damage on entry. While it is in play, the first time each turn the villain
 * character card is dealt damage, that character regains 2 HP. A per-turn card property records
 * that the response has been used, and the entry step sets it early if the character was already
 * damaged this turn.
 */
using System.Collections;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Progeny
{
    public class ScionOfFrostCardController : ProgenyScionCardController
    {
        public const string FirstTimeDealtDamage = "FirstTimeDealtDamage";

        public ScionOfFrostCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            base.SpecialStringMaker.ShowIfElseSpecialString(() => this.HasBeenSetToTrueThisTurn("FirstTimeDealtDamage", null), () => CharacterCard.Title + " has already been dealt damage this turn.", () => CharacterCard.Title + " has not yet been dealt damage this turn.", null).Condition = () => this.Card.IsInPlayAndHasGameText;
            this.DamageType = DamageType.Cold;
        }

        public override IEnumerator ProgenyScionPlay()
        {
            // Prior damage this turn counts as the first hit, so the heal will not fire later that
            // turn.
            if (base.HasBeenDealtDamageThisTurn(this.CharacterCard))
            {
                base.SetCardPropertyToTrueIfRealAction("FirstTimeDealtDamage", null);
            }
            yield return null;
        }

        public override void AddTriggers()
        {
            // Fires after damage, only when damage was actually dealt to the villain character
            // card and the flag is unset.
            base.AddTrigger<DealDamageAction>((DealDamageAction dd) => dd.Target == this.CharacterCard && !this.HasBeenSetToTrueThisTurn("FirstTimeDealtDamage", null) && dd.DidDealDamage, (DealDamageAction dd) => this.GainHPResponse(dd), TriggerType.GainHP, TriggerTiming.After, ActionDescription.Unspecified, false, true, null, false, null, null);
            }

        private IEnumerator GainHPResponse(DealDamageAction dd)
        {
            // The flag is set before healing, so only one heal happens per turn.
            base.SetCardPropertyToTrueIfRealAction("FirstTimeDealtDamage", null);
            IEnumerator coroutine = base.GainHP(this.CharacterCard, 2);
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
