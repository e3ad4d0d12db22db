/*
 * Two-sided villain character controller. It registers as MakesIndestructible, so the engine
 * consults AskIfCardIsIndestructible. When a fowl card is destroyed, the front side has the owner
 * of the highest-HP hero character choose between losing an ongoing or equipment card and taking H
 * − 2 psychic damage. On the back side, the villain deals 1 psychic damage to the lowest-HP hero,
 * gains HP when fowl enter play, and, on advanced, increases damage to heroes. Shuffling this
 * villain's trash into its deck flips the card, and MostRecentShuffle keeps one shuffle from
 * flipping it twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.TheMatriarch
{
    public class TheMatriarchCharacterCardController : VillainCharacterCardController
    {
        public TheMatriarchCharacterCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            this.AddThisCardControllerToList(CardControllerListType.MakesIndestructible);

            // The special strings follow the flip state. The front side shows the highest-HP hero
            // character, the target of DestroyCardOrDealDamageResponse; the back side shows the
            // lowest-HP hero target, the target of the fowl-destroyed damage.
            SpecialStringMaker.ShowHeroCharacterCardWithHighestHP().Condition = () => !this.Card.IsFlipped;
            SpecialStringMaker.ShowHeroTargetWithLowestHP().Condition = () => this.Card.IsFlipped;
        }

        public override void AddTriggers()
        {
            // Active only on the back side. With H = 5, each fowl entering play restores 3 HP.
            AddTargetEntersPlayTrigger((Card c) => this.Card.IsFlipped && c.IsFowl, (Card c) => GainHP(this.CharacterCard, this.H - 2), new TriggerType[] { TriggerType.GainHP }, TriggerTiming.After, false, false);

            // Only fowl played from this villain's deck count; fowl put into play or coming from
            // elsewhere don't. If the top card played is itself a fowl from the deck, the trigger
            // fires again.
            AddTrigger<CardEntersPlayAction>((p) => p.CardEnteringPlay.IsFowl && !p.IsPutIntoPlay && p.Origin == this.TurnTaker.Deck, PlayTopCardResponse, new TriggerType[] { TriggerType.PlayCard }, TriggerTiming.After);

            // Matches only shuffles by this turn taker's controller whose InstanceIdentifier
            // differs from the one recorded after the last flip.
            this.AddTrigger<ShuffleTrashIntoDeckAction>((ShuffleTrashIntoDeckAction s) => s.TurnTakerController == this.TurnTakerController && s.InstanceIdentifier != this.MostRecentShuffle, FlipTheMatriarchResponse, new TriggerType[] { TriggerType.FlipCard }, TriggerTiming.After);

            base.AddTriggers();
        }

        /// <summary>
        /// AllowActionsFromOtherSide is turned on only while the top-card play runs, then turned
        /// off again.
        /// </summary>
        private IEnumerator PlayTopCardResponse(CardEntersPlayAction a)
        {
            base.AllowActionsFromOtherSide = true;
            if (UseUnityCoroutines)
                yield return base.GameController.StartCoroutine(base.PlayTheTopCardOfTheVillainDeckResponse(a));
            else
            {
                base.GameController.ExhaustCoroutine(PlayTheTopCardOfTheVillainDeckResponse(a));
            }
            base.AllowActionsFromOtherSide = false;

            yield break;
        }

        /// <summary>
        /// The triggers are chosen by the flip state when this method runs. Defeat-on-destroy
        /// triggers are added on both sides.
        /// </summary>
        public override void AddSideTriggers()
        {
            if (!Card.IsFlipped)
            {
                Func<DestroyCardAction, bool> destroyedFowl = (DestroyCardAction d) => d.WasCardDestroyed && d.CardToDestroy.Card.IsFowl;

                AddSideTrigger(this.AddTrigger<DestroyCardAction>(destroyedFowl, (DestroyCardAction d) => this.DestroyCardOrDealDamageResponse(d), TriggerType.DealDamage, TriggerTiming.After, ActionDescription.Unspecified));
            }
            else
            {
                Func<DestroyCardAction, bool> destroyedFowl = (DestroyCardAction d) => d.WasCardDestroyed && d.CardToDestroy.Card.IsFowl && d.WasCardDestroyed;
                AddSideTrigger(AddTrigger<DestroyCardAction>(destroyedFowl, (DestroyCardAction d) => DealDamageToLowestHP(base.CharacterCard, 1, (Card c) => c.IsHero, 1, DamageType.Psychic), TriggerType.DealDamage, TriggerTiming.After, ActionDescription.Unspecified));

                // The increase applies only on the back side in an advanced game, and adds 1 to
                // any damage whose target is a hero.
                if (base.GameController.Game.IsAdvanced)
                {
                    Func<DealDamageAction, bool> targetHero = (DealDamageAction dd) => dd.Target.IsHero;
                    this.AddSideTrigger(this.AddIncreaseDamageTrigger(targetHero, 1));
                }
            }

            this.AddDefeatedIfDestroyedTriggers(false);
        }

        /// <summary>
        /// Checks CharacterCard.IsFlipped, so a cohort's indestructibility depends on this
        /// villain's side and can change when the card flips.
        /// </summary>
        public override bool AskIfCardIsIndestructible(Card card)
        {
            // Advanced, front: Cohorts are indestructible.
            if (IsGameAdvanced && !CharacterCard.IsFlipped && card.IsCohort)
            {
                return true;
            }

            // Challenge: cards with a keyword containing "domain" are indestructible.
            if (IsGameChallenge && card.DoKeywordsContain("domain"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Front-side response to a destroyed fowl. It finds the single hero character card with
        /// the highest HP and puts the choice or the damage on that card's owner.
        /// </summary>
        private IEnumerator DestroyCardOrDealDamageResponse(DestroyCardAction d)
        {
            List<Card> storedResults = new List<Card>();
            IEnumerator coroutine = FindTargetWithHighestHitPoints(1, (Card c) => c.IsHeroCharacterCard, storedResults);
            if (UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
            }

            // If no hero character card is found, nothing happens.
            if (base.DoesHaveCard(storedResults))
            {
                Card highest = storedResults.FirstOrDefault();
                var firstCard = storedResults.First();
                TurnTaker owner = firstCard.Owner;
                // Player decides; choose destroy ongoing and equipment, or deal damage

                if (owner.IsHero)
                {
                    HeroTurnTakerController hero = FindHeroTurnTakerController(owner.ToHero());
                    // The choice is offered only when the hero has at least one ongoing or
                    // equipment card in play. Otherwise the damage is forced.
                    if (FindCardsWhere((Card c) => c.IsInPlay && c.Owner == hero.TurnTaker && (c.IsOngoing || this.IsEquipment(c))).Count() > 0)
                    {
                        // The damage option uses H − 2; with H = 4, the highest-HP hero takes 2
                        // psychic damage.
                        Function[] options = new Function[]{
                                new Function(hero, "Destroy one of your ongoing or equipment cards", SelectionType.DestroyCard, () => SelectAndDestroyCard(hero, new LinqCardCriteria((Card c) => c.Owner == hero.TurnTaker && (c.IsOngoing || IsEquipment(c)), "ongoing or equipment cards owned by " + hero.TurnTaker.Name, false))),
                                new Function(hero, string.Format("The Matriarch deals {0} {1} psychic damage", highest.Title, this.H - 2), SelectionType.DealDamage, () => DealDamage(CharacterCard, highest, this.H-2, DamageType.Psychic))
                            };

                        coroutine = base.SelectAndPerformFunction(hero, options);
                        if (UseUnityCoroutines)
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
                        // Chooses "have" or "has" for the message according to whether the hero
                        // deck is plural.
                        string have = hero.TurnTaker.DeckDefinition.IsPlural ? "have" : "has";
                        string message = string.Format("{0} {1} no ongoing or equipment cards in play to destroy.", hero.Name, have);
                        coroutine = SendMessage(message, Priority.High);
                        IEnumerator deal = DealDamage(CharacterCard, highest, this.H - 2, DamageType.Psychic);

                        // The message is sent before the forced damage in both coroutine modes.
                        if (UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(coroutine);
                            yield return base.GameController.StartCoroutine(deal);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(coroutine);
                            base.GameController.ExhaustCoroutine(deal);
                        }
                    }
                }
            }
        }

        private IEnumerator FlipTheMatriarchResponse(ShuffleTrashIntoDeckAction shuffle)
        {
            IEnumerator coroutine = this.FlipCard(this.CharacterCardController, null, false, false);
            if (UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
            }

            // The shuffle ID is recorded only when IsRealAction is true, so a non-real pass does
            // not mark this shuffle as already handled.
            if (IsRealAction())
            {
                this.MostRecentShuffle = shuffle.InstanceIdentifier;
            }

            yield break;
        }

        /// <summary>
        /// ID of the last trash shuffle that flipped this card, compared in the
        /// ShuffleTrashIntoDeckAction trigger.
        /// </summary>
        private Guid MostRecentShuffle;

        /// <summary>
        /// Runs the base flip handling first and then DestroyAnyCardsThatShouldBeDestroyed. Cards
        /// such as cohorts that lose indestructibility when the card flips to its back side are
        /// then destroyed right away.
        /// </summary>
        public override IEnumerator AfterFlipCardImmediateResponse()
        {
            IEnumerator coroutine = base.AfterFlipCardImmediateResponse();
            if (UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
            }


            coroutine = base.DestroyAnyCardsThatShouldBeDestroyed();
            if (UseUnityCoroutines)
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
