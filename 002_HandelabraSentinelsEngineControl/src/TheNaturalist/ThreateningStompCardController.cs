/*
 * On play the hero deals 4 melee damage to a chosen target and then runs RedirectResponse with
 * that damage action. While the rhinoceros form is active and the player accepts, a status effect
 * sends damage that the struck target deals to anyone other than the hero to the hero instead. The
 * effect lasts until the start of the hero's next turn or until the struck target leaves play.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheNaturalist
{
    public class ThreateningStompCardController : NaturalistCardController
    {
        public ThreateningStompCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            // RedirectResponse is passed as a callback that takes the DealDamageAction, so it gets
            // the 4-damage hit and reads its Target.
            IEnumerator e = base.SelectTargetAndDealDamage(this.CharacterCard, 4, DamageType.Melee, false, false, null, null, null, false, false, null, new Func<DealDamageAction, IEnumerator>(this.RedirectResponse), false, null, null);
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(e);
            }
            else
            {
                this.GameController.ExhaustCoroutine(e);
                yield return null;
            }
            yield break;
        }

        private IEnumerator RedirectResponse(DealDamageAction dd)
        {
            // Without the rhinoceros form nothing is offered; with it, the player still chooses
            // whether to apply the effect.
            if (this.IsRhinoceros)
            {
                List<bool> storedResults = new List<bool>();
                IEnumerator e = base.ShouldActivateEffect(RHINOCEROS, storedResults);
                if (base.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(e);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(e);
                    yield return null;
                }
                if (base.IsTrue(storedResults))
                {
                    RedirectDamageStatusEffect redirectDamageStatusEffect = new RedirectDamageStatusEffect();
                    redirectDamageStatusEffect.RedirectTarget = this.CharacterCard;
                    // The source criteria match only the struck target. Because the character card
                    // is excluded as a target, damage already aimed at the hero is left alone
                    // rather than redirected onto itself.
                    redirectDamageStatusEffect.SourceCriteria.IsSpecificCard = dd.Target;
                    redirectDamageStatusEffect.TargetCriteria.IsNotSpecificCard = this.CharacterCard;
                    // Both expiry rules apply: the effect ends at the start of the hero's next
                    // turn, or sooner if the struck target leaves play.
                    // TargetRemovedExpiryCriteria also ties it to the character card.
                    redirectDamageStatusEffect.UntilStartOfNextTurn(base.TurnTaker);
                    redirectDamageStatusEffect.UntilCardLeavesPlay(dd.Target);
                    redirectDamageStatusEffect.TargetRemovedExpiryCriteria.Card = this.CharacterCard;
                    e = base.AddStatusEffect(redirectDamageStatusEffect, true);
                    if (base.UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(e);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(e);
                        yield return null;
                    }
                }
            }
            yield break;
        }
    }
}
