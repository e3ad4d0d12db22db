/*
 * Runs a hero character card that marks a non-hero target as a bounty with its power and offers
 * three incapacitated abilities. The power asks the decision maker for a non-hero target in play.
 * If a card was picked, it attaches a BountyTargetStatusEffect whose expiry is tied to that
 * target, to this card, and to a later power use. The third incapacitated ability adds a
 * phase-change status effect that calls DiscardToPlayResponse by name at a hero's start phase, so
 * that method's name and signature must match the string given to the effect. Every engine call
 * uses the same branch: under Unity the coroutine is started, otherwise it is exhausted at once
 * and a null is yielded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.ChronoRanger
{
    public class ChronoRangerBestOfTimesCharacterCardController : HeroCharacterCardController
    {
        public ChronoRangerBestOfTimesCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // Lists the bounty cards currently in play in this card's special string, so players
            // can see which targets are marked.
            base.SpecialStringMaker.ShowListOfCards(new LinqCardCriteria((Card c) => c.IsInPlay && c.IsBounty, "bounty"), null);
        }

        public override IEnumerator UsePower(int index = 0)
        {
            // Collects the decision so the chosen card can be read after the selection coroutine
            // has finished.
            List<SelectCardDecision> storedResults = new List<SelectCardDecision>();
            // Only non-hero targets that are in play can be picked, and the selection type tells
            // the UI that no damage is dealt.
            IEnumerator coroutine = base.SelectCard(base.DecisionMaker, SelectionType.SelectTargetNoDamage, new LinqCardCriteria((Card c) => c.IsInPlay && c.IsTarget && !c.IsHero, "non-hero target", false, false, null, null), storedResults, false, null);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            // FirstOrDefault gives null when no decision was stored, and SelectedCard can still be
            // null if nothing was chosen, so both are checked before the effect is built.
            SelectCardDecision scd = storedResults.FirstOrDefault<SelectCardDecision>();
            if (scd != null && scd.SelectedCard != null)
            {
                BountyTargetStatusEffect bountyTargetStatusEffect = new BountyTargetStatusEffect(base.TurnTaker, scd.SelectedCard);
                // The removal expiry and the leaves-play expiry both point at the selected card,
                // so the bounty ends once that target is gone.
                bountyTargetStatusEffect.TargetRemovedExpiryCriteria.Card = scd.SelectedCard;
                bountyTargetStatusEffect.UntilCardLeavesPlay(scd.SelectedCard);
                // Also ends the effect if this character card leaves play.
                bountyTargetStatusEffect.UntilTargetLeavesPlay(this.Card);
                // A hero owner ties the expiry to that hero using a power; otherwise the expiry is
                // keyed to this specific card.
                if (base.TurnTaker.IsHero)
                {
                    bountyTargetStatusEffect.UsePowerExpiryCriteria.HeroUsingPower = base.HeroTurnTaker;
                }
                else
                {
                    bountyTargetStatusEffect.UsePowerExpiryCriteria.IsSpecificCard = this.Card;
                }
                coroutine = base.AddStatusEffect(bountyTargetStatusEffect, true);
                if (UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
            yield break;
        }

        /// <summary>
        /// The OnPhaseChangeStatusEffect built in incapacitated ability 2 invokes this method
        /// through the string "DiscardToPlayResponse", so renaming it or changing its parameters
        /// breaks that link.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public IEnumerator DiscardToPlayResponse(PhaseChangeAction p, StatusEffect effect)
        {
            // Acts only when the phase being entered belongs to a hero turn taker; any other phase
            // falls through to the final yield.
            if (p.ToPhase != null && p.ToPhase.TurnTaker != null && p.ToPhase.TurnTaker.IsHero)
            {
                List<DiscardCardAction> storedResults = new List<DiscardCardAction>();
                HeroTurnTakerController hero = base.FindHeroTurnTakerController(p.ToPhase.TurnTaker.ToHero());
                // The discard is offered to the hero whose turn is starting, not to this card's
                // owner, and the result is stored so the play step can depend on it.
                IEnumerator coroutine = base.SelectAndDiscardCard(hero, true, null, storedResults, SelectionType.DiscardCard, null, null);
                if (UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
                // A card is played only after a discard actually happened; if no card was
                // discarded, the play step is skipped.
                if (base.DidDiscardCards(storedResults, default(int?)))
                {
                    // The play is limited to cards in that same hero's hand.
                    coroutine = base.SelectAndPlayCard(hero, (Card c) => c.Location == hero.HeroTurnTaker.Hand, false, false, null);
                    if (UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(coroutine);
                        yield return null;
                    }
                }
            }
            yield return null;
        }

        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            // Index 0 lets a chosen hero draw, 1 lets a chosen hero use a power, and 2 adds the
            // discard-to-play effect; any other index does nothing.
            switch (index)
            {
                case 0:
                    IEnumerator coroutine = base.SelectHeroToDrawCard(base.DecisionMaker, false, true, false, null, default(int?), null);
                    if (UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(coroutine);
                        yield return null;
                    }
                    break;
                case 1:
                    IEnumerator usePowerCoroutine = base.SelectHeroToUsePower(base.DecisionMaker, false, true, false, null, null, true, true);
                    if (UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(usePowerCoroutine);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(usePowerCoroutine);
                        yield return null;
                    }
                    break;
                case 2:
                    // The effect's source is this character card, and when its criteria match it
                    // calls DiscardToPlayResponse on this controller by name.
                    OnPhaseChangeStatusEffect oncoming = new OnPhaseChangeStatusEffect(this.CharacterCard, "DiscardToPlayResponse", "At the start of a player's turn, they may discard a card to play a card.", new TriggerType[]
                    {
                        TriggerType.DiscardCard,
                        TriggerType.PlayCard
                    }, this.CharacterCard)
                    {
                        // Restricts the effect to the start phase of a hero turn taker's turn.
                        TurnPhaseCriteria =
                        {
                            Phase = new Phase?(Phase.Start)
                        },
                        TurnTakerCriteria =
                        {
                            IsHero = new bool?(true)
                        }
                    };
                    // Lasts until the start of this turn taker's next turn, so it covers the hero
                    // start phases that come before then.
                    oncoming.UntilStartOfNextTurn(base.TurnTaker);
                    IEnumerator addEffectCoroutine = base.AddStatusEffect(oncoming, true);
                    if (UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(addEffectCoroutine);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(addEffectCoroutine);
                        yield return null;
                    }
                    break;
            }
            yield break;
        }
    }
}
