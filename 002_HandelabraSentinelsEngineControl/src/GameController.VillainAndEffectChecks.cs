/*
 * Adds a group of GameController helpers: checks on which villains are in the game, queries that
 * let card controllers override phase order and villain status, and coroutine wrappers that build
 * an action and run it. Every coroutine here follows the same pattern. It either yields to
 * StartCoroutine or, when UseUnityCoroutines is off, runs the inner coroutine to completion with
 * ExhaustCoroutine and yields once. ShuffleCardIntoLocation chains an optional yes/no decision, a
 * move and a shuffle in that order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using System.Linq;
using Handelabra.Sentinels.Engine;
using Handelabra.Sentinels;

namespace Handelabra.Sentinels.Engine.Controller
{
    public partial class GameController
    {
        /// <summary>
        /// True when every given identifier is a character card identifier of some current villain
        /// turn taker. An empty list, a null list, or a missing game or villain list all count as
        /// true.
        /// </summary>
        public bool DoesHaveSameVillainsNowAsWhenCreated(IEnumerable<string> villainCharacterIdentifiers)
        {
            if (villainCharacterIdentifiers != null && Game != null && Game.VillainTurnTakers != null)
            {
                var villainCharacters = Game.VillainTurnTakers.SelectMany(tt => tt.CharacterCards.Select(c => c.Identifier));
                return villainCharacterIdentifiers.All(v => villainCharacters.Contains(v));
            }

            return true;
        }

        /// <summary>
        /// Only sets the flag; its effect depends on the code that reads _pretendGameOver.
        /// </summary>
        public void SetPretendGameOver(bool value)
        {
            _pretendGameOver = value;
        }

        /// <summary>
        /// The card-source constructor is used when a source is given, so the action carries that
        /// card; otherwise the controller itself is passed.
        /// </summary>
        public IEnumerator SkipToTurnPhase(TurnPhase turnPhase, bool isEphemeral, bool goImmediatelyToPhase, CardSource cardSource)
        {
            SkipToTurnPhaseAction action = null;
            if (cardSource != null)
            {
                action =  new SkipToTurnPhaseAction(cardSource, turnPhase, isEphemeral, goImmediatelyToPhase);
            }
            else
            {
                action =  new SkipToTurnPhaseAction(this, turnPhase, isEphemeral, goImmediatelyToPhase);
            }

            IEnumerator coroutine = DoAction(action);

            if (UseUnityCoroutines)
            {
                yield return StartCoroutine(coroutine);
            }
            else
            {
                ExhaustCoroutine(coroutine);
                yield return null;
            }
        }

        public Phase FindLastPhase(TurnTaker tt)
        {
            // Controllers that change phase order may report a last phase; when none gives an
            // answer, Phase.End is used.
            Phase? result = AskAllCardControllersInList<Phase?>(CardControllerListType.ChangesPhaseOrder, cc => cc.AskForLastPhase(tt));
            if (result.HasValue)
            {
                return result.Value;
            }
            else
            {
                return Phase.End;
            }
        }

        /// <summary>
        /// Moves the card into the location and then shuffles that location, so the card's final
        /// position is randomized. For optional calls the player decides first.
        /// </summary>
        public IEnumerator ShuffleCardIntoLocation(HeroTurnTakerController decisionMaker, Card card, Location location, bool optional, bool toBottom = false, CardSource cardSource = null)
        {
            bool proceed = !optional;
            if (optional)
            {
                List<YesNoCardDecision> storedResults = new List<YesNoCardDecision>();

                IEnumerator coroutine = MakeYesNoCardDecision(decisionMaker, SelectionType.ShuffleCardIntoDeck, card, storedResults: storedResults);
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(coroutine);
                }
                else
                {
                    ExhaustCoroutine(coroutine);
                    yield return null;
                }

                // A missing or unanswered decision leaves proceed false, so an optional shuffle
                // only happens on an explicit yes.
                YesNoCardDecision result = storedResults.FirstOrDefault();
                if (result != null)
                {
                    if (result.Answer != null)
                    {
                        proceed = result.Answer.Value;
                    }
                }
            }

            if (proceed)
            {
                // The move is made on behalf of the card owner's controller, with the card source
                // passed through.
                IEnumerator coroutine = MoveCard(FindTurnTakerController(card.Owner), card, location, toBottom, false, true, null, false, null, null, null, false, false, null, false, false, cardSource);
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(coroutine);
                }
                else
                {
                    ExhaustCoroutine(coroutine);
                    yield return null;
                }

                coroutine = ShuffleCards(location, cardSource);
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(coroutine);
                }
                else
                {
                    ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
        }

        public IEnumerator ExpireStatusEffect(StatusEffect effect, CardSource cardSource)
        {
            ExpireStatusEffectAction action = null;
            if (cardSource != null)
            {
                action = new ExpireStatusEffectAction(cardSource, effect);
            }
            else
            {
                action = new ExpireStatusEffectAction(this, effect);
            }

            IEnumerator coroutine = DoAction(action);

            if (UseUnityCoroutines)
            {
                yield return StartCoroutine(coroutine);
            }
            else
            {
                ExhaustCoroutine(coroutine);
                yield return null;
            }
        }

        /// <summary>
        /// Returns null for unlimited prevention, otherwise the total remaining uses. A preventer
        /// with no status effects, or any status effect without NumberOfUses, means unlimited. Two
        /// preventers with 1 and 2 uses give 3. Non-card sources and an empty preventer list give
        /// 0.
        /// </summary>
        public int? HowManyTimesIsDamagePrevented(DamageSource source)
        {
            if (source.IsCard)
            {
                // Get all CardSources
                List<CardSource> list = CanDealDamageAllPreventers(source.Card);

                // if any sources don't have status effects, they prevent damage indefinitely
                if (list.Any(cs => cs.AssociatedStatusEffectControllers.Count() == 0))
                {
                    return null;
                }

                var statusEffectControllers = list.SelectMany(cs => cs.AssociatedStatusEffectControllers);

                if (statusEffectControllers.Any(sec => !sec.StatusEffect.NumberOfUses.HasValue))
                {
                    return null;
                }

                if (statusEffectControllers.Count() > 0)
                {
                    return statusEffectControllers.Select(sec => sec.StatusEffect.NumberOfUses.Value).Sum();
                }
            }

            return 0;
        }

        /// <summary>
        /// Controllers in the ModifiesDeckKind list may override villain status; when none answers,
        /// the card's own IsVillain is used. The turn-taker overload below follows the same rule.
        /// </summary>
        public bool AskCardControllersIfIsVillain(Card card, CardSource cardSource)
        {
            bool? result = AskAllCardControllersInList<bool?>(CardControllerListType.ModifiesDeckKind, cc => cc.AskIfIsVillain(card, cardSource));
            if (result.HasValue)
            {
                return result.Value;
            }
            else
            {
                return card.IsVillain;
            }
        }

        public bool AskCardControllersIfIsVillain(TurnTaker tt, CardSource cardSource)
        {
            bool? result = AskAllCardControllersInList<bool?>(CardControllerListType.ModifiesDeckKind, cc => cc.AskIfIsVillain(tt, cardSource));
            if (result.HasValue)
            {
                return result.Value;
            }
            else
            {
                return tt.IsVillain;
            }
        }

        /// <summary>
        /// Resolves the card's controller and tests whether it is in the list kept for the given
        /// type.
        /// </summary>
        public bool IsInCardControllerList(Card card, CardControllerListType type)
        {
            CardController cc = FindCardController(card);
            return (_cardControllerLists[type].Contains(cc));
        }

        /// <summary>
        /// A null card is not equipment; otherwise the "equipment" keyword decides.
        /// </summary>
        public bool IsEquipment(Card card)
        {
            return card != null && DoesCardContainKeyword(card, "equipment");
        }
    }
}
