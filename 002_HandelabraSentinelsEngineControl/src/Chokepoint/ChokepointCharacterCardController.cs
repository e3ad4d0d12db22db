/*
 * Drives a villain character whose two sides revolve around face-down cards gathered in its own
 * play area. On the front side it turns targets it destroys into face-down cards. At the start of
 * its turn it flips once H or more such cards are there. On the back side it gains damage bonuses
 * against owners of those cards, destroys one each turn, and flips back once none remain. Advanced
 * mode adds a hand-to-play-area move on the front side and a once-per-turn discard redirect on the
 * back side. Challenge mode redirects other destroyed cards and heals and damages when face-down
 * cards arrive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Chokepoint
{
    public class ChokepointCharacterCardController : VillainCharacterCardController
    {
        /// <summary>
        /// This is the card property key that limits the advanced redirect to once per turn.
        /// PutItInPlayAreaInsteadResponse sets it, and HasBeenSetToTrueThisTurn checks it.
        /// </summary>
        private const string FirstTimeDiscarded = "FirstTimeDiscarded";
        public ChokepointCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowHeroTargetWithHighestHP();
        }

        public override void AddTriggers()
        {
            // The challenge triggers are added here rather than in AddSideTriggers, so they are
            // not tied to either side of the card.
            if (IsGameChallenge)
            {
                // The trigger matches a card that is not villain, not a character and not already
                // in the villain play area. It must actually have been destroyed, and its
                // post-destroy destination must still be open to change.
                this.AddTrigger((DestroyCardAction dc) => !dc.CardToDestroy.Card.IsVillain && !dc.CardToDestroy.Card.IsCharacter && !dc.CardToDestroy.Card.Location.IsPlayAreaOf(TurnTaker) && dc.WasCardDestroyed && dc.PostDestroyDestinationCanBeChanged, (DestroyCardAction d) => MoveFaceDownToVillainPlayAreaInstead(d), new TriggerType[]
                {
                    TriggerType.MoveCard,
                    TriggerType.FlipCard
                }, TriggerTiming.After, null, false, true, null, false, null, new TriggerPriority?(TriggerPriority.Medium));
                // This fires when a face-down non-character card is moved into the villain play
                // area.
                this.AddTrigger((MoveCardAction mc) => mc.CardToMove.IsFaceDownNonCharacter && mc.Destination.IsPlayAreaOf(TurnTaker), (MoveCardAction d) => ChokepointChallengeFaceDownCardResponse(d), new TriggerType[]
                {
                    TriggerType.GainHP,
                    TriggerType.DealDamage
                }, TriggerTiming.After);
                // This also covers a face-down card being played, either as a villain card with no
                // override location or with the villain play area as its override.
                this.AddTrigger((PlayCardAction pc) => pc.CardToPlay.IsFaceDownNonCharacter && ((pc.CardToPlay.IsVillain && pc.OverridePlayLocation == null) || pc.OverridePlayLocation == TurnTaker.PlayArea), (PlayCardAction d) => ChokepointChallengeFaceDownCardResponse(d), new TriggerType[]
                {
                    TriggerType.GainHP,
                    TriggerType.DealDamage
                }, TriggerTiming.After);
            }
            base.AddTriggers();
        }

        public override void AddSideTriggers()
        {
            if (!CharacterCard.IsFlipped)
            {
                // The trigger checks the face-down count at the start of the turn. For example,
                // with H of 4 the card flips when 4 or more face-down cards are present.
                AddSideTrigger(AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction pca) => FlipCard(Card), TriggerType.FlipCard, (PhaseChangeAction p) => GetNumberOfFaceDownCardsInVillainArea() >= this.H));
                // Only non-character targets destroyed by this controller's own effects are
                // redirected, since the card source must be this controller.
                AddSideTrigger(AddTrigger((DestroyCardAction d) => d.WasCardDestroyed && d.CardSource != null && d.CardSource.CardController == this && d.CardToDestroy.Card.IsTarget && !d.CardToDestroy.Card.IsCharacter && d.PostDestroyDestinationCanBeChanged,
                    (DestroyCardAction d) => MoveFaceDownToVillainPlayAreaInstead(d), new TriggerType[]
                    {
                        TriggerType.MoveCard,
                        TriggerType.FlipCard
                    }, TriggerTiming.After, null, false, true, null, false, null, new TriggerPriority?(TriggerPriority.Medium)));
                // The highest-HP hero takes H - 1 energy damage, so with H of 3 it takes 2.
                AddSideTrigger(base.AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction pca) => DealDamageToHighestHP(CharacterCard, 1, (Card c) => c.IsHero, this.H - 1, DamageType.Energy), TriggerType.DealDamage, null));
                if (IsGameAdvanced)
                {
                    // In advanced mode, the hero with the most cards in hand moves one of them
                    // into the villain play area.
                    AddSideTrigger(base.AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction p) => MostCardsFaceDownResponse(p), TriggerType.FlipCard, null));
                }
            }
            else
            {
                // The back side flips back to the front once no face-down cards remain.
                AddSideTrigger(AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction pca) => FlipCard(Card), TriggerType.FlipCard, (PhaseChangeAction p) => GetNumberOfFaceDownCardsInVillainArea() == 0));
                // Damage from the villain character rises by 1 against a target whose owner has a
                // face-down card in the villain play area.
                AddSideTrigger(AddIncreaseDamageTrigger((DealDamageAction dd) => dd.DamageSource.IsSameCard(CharacterCard) && HasFaceDownCardInVillainPlayArea(dd.Target.Owner), 1));
                // Damage to the villain character drops by 1 when the source card's owner has a
                // face-down card in the villain play area.
                AddSideTrigger(AddReduceDamageTrigger((DealDamageAction dd) => dd.DamageSource.IsCard && HasFaceDownCardInVillainPlayArea(dd.DamageSource.Card.Owner), 1, null, (Card c) => c == CharacterCard));
                // At the end of the turn, one face-down card in the villain play area is selected
                // and destroyed.
                AddSideTrigger(base.AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction pca) => SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria((Card c) => c.IsFaceDownNonCharacter && c.Location == TurnTaker.PlayArea, "face-down cards in the villain play area", true, false), false, null), TriggerType.DestroyCard, null));
                // The highest-HP hero takes H + 1 projectile damage, so with H of 3 it takes 4.
                AddSideTrigger(base.AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction pca) => DealDamageToHighestHP(CharacterCard, 1, (Card c) => c.IsHero, this.H + 1, DamageType.Projectile), TriggerType.DealDamage, null));
                if (IsGameAdvanced)
                {
                    // This runs Before the move, the first time each turn a hero card goes from a
                    // hero hand, deck or revealed area to its owner's trash. Running before the
                    // move lets the response change the destination.
                    AddSideTrigger(this.AddTrigger((MoveCardAction d) => !HasBeenSetToTrueThisTurn(FirstTimeDiscarded) && d.CardToMove.IsHero && d.Origin.IsHero && (d.Origin.IsHand || d.Origin.IsDeck || d.Origin.IsRevealed)
                        && d.Destination == d.CardToMove.Owner.Trash, (MoveCardAction d) => PutItInPlayAreaInsteadResponse(d), new TriggerType[]
                        {
                            TriggerType.MoveCard,
                            TriggerType.FlipCard
                        }, TriggerTiming.Before));
                }
            }
            // The villain is defeated if this card is destroyed.
            AddDefeatedIfDestroyedTriggers(false);
        }

        private IEnumerator PutItInPlayAreaInsteadResponse(GameAction a)
        {
            // The once-per-turn property is set first, so the check in the advanced trigger blocks
            // later moves in the same turn.
            SetCardPropertyToTrueIfRealAction(FirstTimeDiscarded);
            Card card = null;
            // The message word defaults to discarded and becomes destroyed for a non-discard move
            // or a destruction.
            string discardOrDeath = "discarded";
            if (a is DiscardCardAction)
            {
                DiscardCardAction discard = a as DiscardCardAction;
                card = discard.CardToDiscard;
                // Each branch redirects the pending action's destination to the villain play area
                // instead of the trash.
                discard.SetDestination(TurnTaker.PlayArea);
            }
            else if (a is MoveCardAction)
            {
                MoveCardAction move = a as MoveCardAction;
                if (!move.IsDiscard)
                {
                    discardOrDeath = "destroyed";
                }
                card = move.CardToMove;
                move.SetDestination(TurnTaker.PlayArea, true);
            }
            else if (a is DestroyCardAction)
            {
                discardOrDeath = "destroyed";
                DestroyCardAction destroy = a as DestroyCardAction;
                card = destroy.CardToDestroy.Card;
                destroy.SetPostDestroyDestination(TurnTaker.PlayArea);
            }
            // The card is null only if the action was none of the three handled types. In that
            // case no message is sent.
            if (card != null && discardOrDeath != null)
            {
                IEnumerator coroutine = SendMessage(string.Concat(new string[]
                {
                    card.Title,
                    " is ",
                    discardOrDeath,
                    ", but will be moved face-down to the villain play area instead of the trash."
                }), Priority.High, new Card[]
                {
                    card
                });
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
            yield break;
        }

        public override bool AskIfCardIsVisibleToCardSource(Card card, CardSource cardSource)
        {
            // While the front side is up, face-down non-character cards in the villain play area
            // are hidden from card sources. Every other card is reported as visible.
            return this.Card.IsFlipped || !(card.Location == TurnTaker.PlayArea) || !card.IsFaceDownNonCharacter;
        }

        private int GetNumberOfFaceDownCardsInVillainArea()
        {
            // This counts face-down non-character cards in the villain play area. The flip
            // conditions compare the count with H or with 0.
            return this.FindCardsWhere((Card c) => c.IsFaceDownNonCharacter && c.Location == TurnTaker.PlayArea, false).Count<Card>();
        }

        private bool HasFaceDownCardInVillainPlayArea(TurnTaker tt)
        {
            // This is true when at least one such face-down card belongs to the given turn taker.
            // The damage modifiers use it.
            return this.FindCardsWhere((Card c) => c.IsFaceDownNonCharacter && c.Location == TurnTaker.PlayArea && c.Owner == tt, false).Count<Card>() > 0;
        }

        private IEnumerator MoveFaceDownToVillainPlayAreaInstead(DestroyCardAction d)
        {
            // Cards already out of the game are left alone.
            if (!d.CardToDestroy.Card.IsOutOfGame)
            {
                // The trash move is blocked first, then the card is moved into the villain play
                // area.
                d.PreventMoveToTrash = true;
                IEnumerator coroutine = MoveFaceDownToVillainPlayArea(d.CardToDestroy.Card);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                }
            }
            yield break;
        }

        private IEnumerator MoveFaceDownToVillainPlayArea(Card card)
        {
            IEnumerator coroutine = MoveCard(card, TurnTaker.PlayArea, false, false, false, false, false, null, null, null, false, true, false);
            if (UseUnityCoroutines)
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

        private IEnumerator MostCardsFaceDownResponse(PhaseChangeAction a)
        {
            List<TurnTaker> storedResults = new List<TurnTaker>();
            // The search asks for exactly one hero with the most cards in hand.
            IEnumerator coroutine = FindHeroWithMostCardsInHand(storedResults, 1, 1, null, null, false);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            // If no hero was found, the result is null and nothing moves.
            TurnTaker found = storedResults.FirstOrDefault<TurnTaker>();
            if (found != null)
            {
                List<SelectCardDecision> moveDecisions = new List<SelectCardDecision>();
                // The found hero's own controller makes the choice. Empty criteria allow any card
                // in hand to be moved to the villain play area, and the choice is recorded in
                // moveDecisions.
                coroutine = base.SelectCardFromLocationAndMoveIt(base.FindHeroTurnTakerController(found.ToHero()), found.ToHero().Hand, new LinqCardCriteria(), TurnTaker.PlayArea, false, false, false, false, false, moveDecisions, true, false, null, false, false, null);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
            yield break;
        }

        private IEnumerator ChokepointChallengeFaceDownCardResponse(GameAction gc)
        {
            // The villain character gains 2 HP first, then deals 2 energy damage to each hero
            // target.
            IEnumerator coroutine = GainHP(CharacterCard, 2);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            coroutine = DealDamage(CharacterCard, (Card c) => c.IsHero, 2, DamageType.Energy);
            if (UseUnityCoroutines)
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
    }
}
