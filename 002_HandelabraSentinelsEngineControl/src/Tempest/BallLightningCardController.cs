/*
 * When played, the hero's character card first deals 4 lightning damage to one selected target,
 * and then the hero selects Ongoing cards to destroy, with 2 passed as the count. The two steps
 * run strictly in order, so the damage resolves before any card is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Tempest
{
    public class BallLightningCardController : CardController
    {
        public BallLightningCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            // The target is chosen inside this call, and the damage always comes from the hero's
            // character card.
            IEnumerator damageCoroutine = SelectTargetAndDealDamage(CharacterCard, 4, DamageType.Lightning);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(damageCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(damageCoroutine);
            }

            // The criteria accept any Ongoing card, not only villain ones; "ongoing" is the text
            // shown for the choice.
            IEnumerator selectCoroutine = SelectAndDestroyCards(this.HeroTurnTakerController, new LinqCardCriteria((c) => c.IsOngoing, "ongoing"), 2, false, 0);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(selectCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(selectCoroutine);
            }
        }
    }
}
