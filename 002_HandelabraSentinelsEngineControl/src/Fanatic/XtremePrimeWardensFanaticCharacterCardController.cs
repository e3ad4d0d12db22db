/*
 * Gives a hero character card one power and three incapacitated abilities. The power deals 1
 * radiant damage to a chosen target, and a response to that damage adds a status effect that
 * redirects later damage on that target to this card. Each engine call is built as a coroutine. It
 * is then either yielded through StartCoroutine when Unity coroutines are in use, or run to
 * completion with ExhaustCoroutine followed by a single null yield, so one body serves both modes.
 */
using System.Collections;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections.Generic;
using System.Linq;


namespace Handelabra.Sentinels.Engine.Controller.Fanatic
{
    public class XtremePrimeWardensFanaticCharacterCardController : HeroCharacterCardController
    {
        public XtremePrimeWardensFanaticCharacterCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            
        }

        /// <summary>
        /// The index is never read, so every power index runs the same effect. The lambda passed to
        /// SelectTargetAndDealDamage hands the resulting DealDamageAction to
        /// RedirectDamageResponse, and that action is how the response learns which target was
        /// chosen.
        /// </summary>
        public override IEnumerator UsePower(int index = 0)
        {
            // Deal 1 radiant damage to a target.
            IEnumerator coroutine = SelectTargetAndDealDamage(base.Card, 1, DamageType.Radiant, false, false, null, null, null, false, false, null, (DealDamageAction dd) => RedirectDamageResponse(dd), true, null, null);
            if (base.UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            yield break;
        }

        /// <summary>
        /// Builds and adds the redirect effect for dd.Target. Its only target criterion is
        /// IsSpecificCard, so damage to any other card is left alone.
        /// </summary>
        private IEnumerator RedirectDamageResponse(DealDamageAction dd)
        {
            // Until the end of your next turn, damage that would be dealt to that target is redirected to {TheFanatic}.
            RedirectDamageStatusEffect effect = new RedirectDamageStatusEffect();
            // The effect is added after the power's damage resolves, so the 1 radiant damage of
            // the power is not itself caught by the effect it creates.
            effect.UntilEndOfNextTurn(TurnTaker);
            // The effect catches damage that would be dealt to dd.Target, from any source, and
            // sends it to this character card.
            effect.RedirectTarget = base.Card;
            effect.TargetCriteria.IsSpecificCard = dd.Target;
            // These expiry settings all point at the same card, so the effect is dropped if that
            // target is destroyed, leaves play or stops being a target, in addition to the
            // end-of-next-turn limit.
            effect.CardDestroyedExpiryCriteria.Card = dd.Target;
            effect.UntilCardLeavesPlay(dd.Target);
            effect.UntilTargetLeavesPlay(dd.Target);
            effect.TargetRemovedExpiryCriteria.Card = dd.Target;
            var coroutine = base.AddStatusEffect(effect, true);
            if (base.UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            yield break;
        }

        /// <summary>
        /// Indexes 0, 1 and 2 each select one incapacitated ability. Any other index falls to the
        /// default and only yields once after the switch.
        /// </summary>
        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            switch (index)
            {
                case 0:
                    {
                        // SelectCard reports the player's choice by appending to this list.
                        // Reading it afterwards is the only way the decision comes back from the
                        // coroutine.
                        List<SelectCardDecision> storedSelection = new List<SelectCardDecision>();
                        IEnumerator coroutine = base.SelectCard(base.DecisionMaker, SelectionType.RedirectDamage, new LinqCardCriteria((Card c) => c.IsTarget && c.IsInPlay, (string)null), storedSelection, false, null);
                        if (base.UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(coroutine);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(coroutine);
                            yield return null;
                        }

                        SelectCardDecision selection = storedSelection.FirstOrDefault();
                        // The list can be empty, or hold a decision with no card, for example when
                        // no target is in play. In that case no effect is added.
                        if (selection != null && selection.SelectedCard != null)
                        {
                            Card redirectTarget = selection.SelectedCard;
                            RedirectDamageStatusEffect redirectDamage = new RedirectDamageStatusEffect();
                            // Only damage from hero sources is sent to the chosen card.
                            // IsNotSpecificCard excludes damage already aimed at that card, so it
                            // is never redirected onto itself.
                            redirectDamage.SourceCriteria.IsHero = true;
                            redirectDamage.RedirectTarget = redirectTarget;
                            redirectDamage.TargetCriteria.IsNotSpecificCard = redirectTarget;
                            // The effect ends at the start of this hero's next turn, or earlier if
                            // the chosen card leaves play.
                            redirectDamage.UntilStartOfNextTurn(TurnTaker);
                            redirectDamage.UntilTargetLeavesPlay(redirectTarget);
                            redirectDamage.UntilCardLeavesPlay(redirectTarget);
                            coroutine = AddStatusEffect(redirectDamage, true);
                            if (base.UseUnityCoroutines)
                            {
                                yield return GameController.StartCoroutine(coroutine);
                            }
                            else
                            {
                                GameController.ExhaustCoroutine(coroutine);
                                yield return null;
                            }
                        }

                    }
                    break;
                // The criteria test IsTarget before HitPoints.Value. Because && short-circuits,
                // non-target cards never have their HP read, and only targets with exactly 1 HP
                // are offered.
                case 1:
                    {
                        // Destroy a target with 1 HP.
                        IEnumerator coroutine = SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria(c => c.IsInPlay && c.IsTarget && c.HitPoints.Value == 1), false, null);
                        if (base.UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(coroutine);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(coroutine);
                            yield return null;
                        }
                    }
                    break;
                // Any ongoing card in play qualifies, whoever owns it.
                case 2:
                    {
                        // Destroy an ongoing card.
                        IEnumerator coroutine = SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria(c => c.IsOngoing && c.IsInPlay), false, null);
                        if (base.UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(coroutine);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(coroutine);
                            yield return null;
                        }
                    }
                    break;
                default:
                    break;
            }
            yield return null;
        }

    }
}
