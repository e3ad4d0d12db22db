/*
 * This controller runs the villain character card, whose front and back sides register different
 * trigger sets through AddSideTriggers. On the front, a start-of-turn check flips the card once
 * enough clue cards are in play, and an end-of-turn step destroys hero ongoing or equipment cards,
 * one per diversion in play. On the back, each start of turn destroys a clue and, if that works,
 * hero targets deal themselves damage; the card also counter-attacks heroes and hits low-HP heroes
 * each end of turn. After a flip, the card's maximum HP is set to its flipped value. Challenge
 * mode adds a villain card play whenever a clue enters play.
 */
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.MissInformation
{
    public class MissInformationCharacterCardController : VillainCharacterCardController
    {
        public MissInformationCharacterCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // The clue count is always shown. The diversion count is shown only on the front, and
            // damage taken and lowest-HP hero targets only on the back, because each side's
            // triggers use those values.
            base.SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria((Card c) => c.IsClue, "clue", true), () => true);
            base.SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria((Card c) => c.IsDiversion, "diversion", true), null).Condition = () => !this.Card.IsFlipped;
            base.SpecialStringMaker.ShowDamageTaken(this.Card, null, null, false, null, null, null, false, true, false).Condition = () => Card.IsFlipped;
            base.SpecialStringMaker.ShowHeroTargetWithLowestHP(1, H-2).Condition = () => Card.IsFlipped;
        }

        public override void AddTriggers()
        {
            // The base triggers are registered first. The challenge trigger below is added on top
            // of them and does not depend on which side is up.
            base.AddTriggers();
            if (this.IsGameChallenge)
            {
                // This runs after any clue enters play, no matter who owns it.
                this.AddTrigger((CardEntersPlayAction p) => p.CardEnteringPlay.IsClue, new Func<CardEntersPlayAction, IEnumerator>(this.PlayTheTopCardOfTheVillainDeckWithMessageResponse), new TriggerType[]
                {
                    TriggerType.PlayCard
                }, TriggerTiming.After);
            }
        }

        public override void AddSideTriggers()
        {
            // Only triggers put in SideTriggers belong to the current side. The IsFlipped branch
            // decides which set is registered, and the advanced-mode extras are nested inside each
            // side.
            if (!this.Card.IsFlipped)
            {
                this.SideTriggers.Add(this.AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, new Func<PhaseChangeAction, IEnumerator>(this.FlipIfTooManyClueCardsResponse), TriggerType.FlipCard));
                this.SideTriggers.Add(this.AddEndOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, new Func<PhaseChangeAction, IEnumerator>(this.DestroyOngoingOrEquipmentCardsResponse), new TriggerType[]
                {
                    TriggerType.PlayCard,
                    TriggerType.DealDamage
                }, null));
                //* At the end of the villain turn, destroy 1 hero ongoing or equipment card for each diversion card in play.

                if (base.GameController.Game.IsAdvanced)
                {
                    this.SideTriggers.Add(this.AddIncreaseDamageTrigger((DealDamageAction dd) => dd.Target.IsHero, 1, null, null));
                    //Increase damage dealt to heroes by 1.
                }
            }
            else
            {
                this.SideTriggers.Add(this.AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, new Func<PhaseChangeAction, IEnumerator>(this.DestroyClueCardResponse), TriggerType.DestroyCard));
                // This fires only when a hero source damages the character card. The card then
                // hits back at that source for H-2 psychic damage.
                this.SideTriggers.Add(this.AddCounterDamageTrigger((DealDamageAction dd) => dd.DamageSource.IsHero && dd.Target == this.CharacterCard, () => this.Card, () => this.Card, true, H-2, DamageType.Psychic, null, true, null));
                this.SideTriggers.Add(this.AddDealDamageAtEndOfTurnTrigger(this.TurnTaker, this.CharacterCard, (Card c) => c.IsHero, TargetType.LowestHP, 2, DamageType.Psychic, false, false, 1, H-2));
                //* When a hero deals damage to this card, this card deals that hero {H - 2} psychic damage.
                //* At the end of the villain turn, this card deals the {H - 2} hero targets with the lowest HP 2 psychic damage.

                if (base.GameController.Game.IsAdvanced)
                {
                    this.SideTriggers.Add(this.AddReduceDamageTrigger((Card c) => c == this.Card, 2));
                    //Reduce damage dealt to this card by 2.
                }
            }
            // This is called after both branches, so the card can be defeated by destruction on
            // either side.
            base.AddDefeatedIfDestroyedTriggers(false);
        }

        private IEnumerator FlipIfTooManyClueCardsResponse(PhaseChangeAction phaseChange)
        {
            // Every clue card in play with game text counts, whichever deck it came from. The card
            // flips when the count reaches H-1. For example, with H-1 equal to 3, three clues
            // trigger the flip and two do not.
            if (this.FindCardsWhere((Card c) => c.IsClue && c.IsInPlayAndHasGameText, false).Count() >= H-1)
            {
                IEnumerator coroutine = this.FlipCard(this, null, false, false);
                // The Unity branch yields to the engine's scheduler, and the other branch runs the
                // coroutine to completion on the spot. Either way, the flip finishes before this
                // response ends.
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);
                }
            }
            yield break;
        }

        private IEnumerator DestroyOngoingOrEquipmentCardsResponse(PhaseChangeAction phaseChange)
        {
            // The count is wrapped in a function, not stored as a number. SelectAndDestroyCards
            // receives the function itself, so the number of cards to destroy comes from the
            // diversions in play when the selection runs. For example, two diversions allow two
            // hero ongoing or equipment cards to be destroyed.
            Func<int> numDiversions = () => this.FindCardsWhere((Card c) => c.IsInPlayAndHasGameText && c.IsDiversion, false).Count();
            if (numDiversions() > 0)
            {
                IEnumerator coroutine = this.SelectAndDestroyCards(base.DecisionMaker, new LinqCardCriteria((Card c) => c.IsHero && (c.IsOngoing || base.IsEquipment(c)), "hero ongoing or equipment"), null, false, null, numDiversions);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);
                }
            }
            else
            {
                // With zero diversions, no selection is made and only a low-priority message is
                // sent.
                IEnumerator messageCoroutine = this.SendMessage("There are no diversion cards in play, so no hero ongoing or equipment cards will be destroyed.", Priority.Low, null, true);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(messageCoroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(messageCoroutine);
                }
            }
            yield break;
        }

        private IEnumerator DestroyClueCardResponse(PhaseChangeAction phaseChange)
        {
            // The check counts only clues that are in play with game text. If there are none, the
            // destroy selection is skipped and a message is shown instead.
            if (this.FindCardsWhere((Card c) => c.IsInPlayAndHasGameText && c.IsClue, false).Count() > 0)
            {
                List<DestroyCardAction> storedResults = new List<DestroyCardAction>();
                IEnumerator coroutineDestroy = this.SelectAndDestroyCard(base.DecisionMaker, new LinqCardCriteria((Card c) => c.IsClue, "clue"), false, storedResults);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutineDestroy);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutineDestroy);
                }

                // The self-damage depends on a destruction actually recorded in storedResults. If
                // the choice is cancelled or the clue survives, no hero takes the 2 sonic damage.
                if (DidDestroyCard(storedResults))
                {
                    IEnumerator coroutineDealDamage = this.DealDamageToSelf((Card c) => c.IsHero, 2, DamageType.Sonic, false, null);
                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(coroutineDealDamage);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(coroutineDealDamage);
                    }
                }
            }
            else
            {
                IEnumerator coroutineMessage = this.SendMessage("There are no clue cards in play for " + this.Card.Title + " to destroy.", Priority.Low, null, true);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutineMessage);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutineMessage);
                }
            }
            yield break;
        }

        public override IEnumerator AfterFlipCardImmediateResponse()
        {
            // The base flip response runs to completion before the maximum HP change. The
            // definition's FlippedHitPoints must have a value, because .Value is read directly.
            IEnumerator baseCoroutine = base.AfterFlipCardImmediateResponse();
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(baseCoroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(baseCoroutine);
            }
            //* Whenever this card is flipped, set its HP to its flipped value.
            IEnumerator coroutine = this.ChangeMaximumHP(this.Card, this.Card.Definition.FlippedHitPoints.Value, true);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
            }
            yield break;
        }
    }
}
