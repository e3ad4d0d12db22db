/*
 * Environment card that deals 2 infernal damage to the non-environment target with the second
 * highest HP the first time each turn a non-environment card is destroyed, and that ignores damage
 * from environment cards. A per-turn card property keyed by ANUBIS_KEY records that this has
 * happened. The destroy trigger checks the property, and the response sets it before dealing
 * damage. Play also sets it when a non-environment card was already destroyed earlier in the turn,
 * so entering play late does not grant a fresh trigger.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.TombOfAnubis
{
    public class AnubisCardController : CardController
    {
        /// <summary>
        /// Property name for the per-turn flag, read by HasBeenSetToTrueThisTurn in both the
        /// trigger condition and the status text.
        /// </summary>
        public const string ANUBIS_KEY = "AnubisDealtDamage";
        public AnubisCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowIfElseSpecialString(() => base.HasBeenSetToTrueThisTurn(ANUBIS_KEY), () => Card.Title + " has dealt damage this turn.", () => Card.Title + " has not yet dealt damage this turn.").Condition = () => Card.IsInPlayAndHasGameText;
            SpecialStringMaker.ShowNonEnvironmentTargetWithHighestHP(2, 1);
        }
        // When this card enters play, if any non-environment card has been destroyed this turn, indicate that this card has already dealt damage.
        public override IEnumerator Play()
        {
            if (HasBeenDestroyedThisTurn((Card c) =>  !c.IsEnvironment))
            {
                base.SetCardPropertyToTrueIfRealAction(ANUBIS_KEY);
            }
            yield return null;
        }
        public override void AddTriggers()
        {
            AddImmuneToDamageTrigger((DealDamageAction dd) => dd.Target == Card && dd.DamageSource.IsEnvironmentCard);

            // The first time each turn a non-environment card is destroyed: This card deals the non-environment target with the second highest HP 2 infernal damage.
            AddTrigger<DestroyCardAction>((DestroyCardAction d) => !d.CardToDestroy.Card.IsEnvironment && d.WasCardDestroyed && !HasBeenSetToTrueThisTurn(ANUBIS_KEY),
                DealDamageResponse,
                TriggerType.DealDamage,
                TriggerTiming.After);
        }

        private IEnumerator DealDamageResponse(DestroyCardAction d)
        {
            // Set before dealing damage so that a card destroyed by this very damage fails the
            // trigger's not-yet-set check and cannot fire the trigger a second time this turn.
            base.SetCardPropertyToTrueIfRealAction(ANUBIS_KEY);
            // The first 2 is the HP ranking, meaning second highest, and the second 2 is the
            // damage amount.
            IEnumerator coroutine = DealDamageToHighestHP(Card, 2, (Card c) => !c.IsEnvironment, 2, DamageType.Infernal);
            if (base.UseUnityCoroutines)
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
