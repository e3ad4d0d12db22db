/*
 * One-shot card: the character card deals 1 radiant damage to each of up to 3 chosen targets.
 * RedirectResponse then adds a status effect for each damaged target, so that target's damage
 * meant for anyone but the character card goes to the character card instead. That effect lasts
 * until the start of this turn taker's next turn, or until the damaged card leaves play.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Fanatic
{
    public class DivineSacrificeCardController : CardController
    {
        public DivineSacrificeCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            // Fanatic deals up to 3 targets 1 radiant damage.
            List<SelectCardDecision> storedResults = new List<SelectCardDecision>();
            // RedirectResponse is passed in as a callback that takes a DealDamageAction, so it
            // works from the damage done to a chosen target.
            IEnumerator dealDamageE = base.SelectTargetsAndDealDamage(base.CharacterCard, 1, DamageType.Radiant, 3, false, 0, true, false, false, null, storedResults, null, null, RedirectResponse, true);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(dealDamageE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(dealDamageE);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// The damaged card is the matched source and the character card is the new target.
        /// IsNotSpecificCard keeps damage already aimed at the character card out of the match. The
        /// effect expires at this turn taker's next turn start or when the source leaves play, and
        /// TargetRemovedExpiryCriteria names the character card.
        /// </summary>
        private IEnumerator RedirectResponse(DealDamageAction dealDamage)
        {
            RedirectDamageStatusEffect redirect = new RedirectDamageStatusEffect();
            redirect.RedirectTarget = base.CharacterCard;
            redirect.SourceCriteria.IsSpecificCard = dealDamage.Target;
            redirect.TargetCriteria.IsNotSpecificCard = base.CharacterCard;
            redirect.UntilStartOfNextTurn(TurnTaker);
            redirect.UntilCardLeavesPlay(dealDamage.Target);
            redirect.TargetRemovedExpiryCriteria.Card = base.CharacterCard;
            IEnumerator applyE = AddStatusEffect(redirect);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(applyE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(applyE);
                yield return null;
            }
            yield break;
        }
    }
}
