/*
 * Lets this card borrow the ongoing cards of a hero who accepts a high five, so it acts with their
 * text. Play gives the high five, stores the receiver as a card property journal entry, and then
 * calls AddLastTriggers, which collects the receiver's ongoings into _ongoings and clones their
 * triggers with this card's source attached. Triggers then track ongoings that enter or leave that
 * play area. The ask-if overrides make anything run through those clones or borrowed powers
 * resolve as this card and its owner. Associated card sources are attached before each borrowed
 * coroutine or power and detached after it, so the two steps must stay paired.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels;
using Handelabra.Sentinels.Engine;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.Guise
{
    public class UhYeahImThatGuyCardController : GuiseOngoingCardController
    {
        /// <summary>
        /// The receiver's ongoing cards being copied. Play resets it and AddOngoingCard fills it;
        /// the replacement overrides use it to check whether a card source comes from a copied
        /// ongoing.
        /// </summary>
        private List<Card> _ongoings;

        /// <summary>
        /// Kept so that CopyWhenDestroyedTriggers can remove this trigger and re-add it after each
        /// batch of copied when-destroyed triggers, which keeps the source removal behind the
        /// copied responses.
        /// </summary>
        private SelfDestructTrigger _removeCardSourceWhenDestroyedTrigger;

        /// <summary>
        /// Holds the card source attached to the copied controller for each borrowed power. Each
        /// entry is added in PrepareToUsePower and removed in FinishUsingPower, so those calls must
        /// pair for each power.
        /// </summary>
        private Dictionary<Power, CardSource> _cardSources;

        /// <summary>
        /// Journal key for the high five receiver. The receiver is read back from the journal
        /// instead of being kept in a field.
        /// </summary>
        private const string HIGH_FIVED = "High Fived";

        public UhYeahImThatGuyCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            this.AllowAddingTriggersBeforeEnteringPlay = false;
            this._ongoings = new List<Card>();
            this._cardSources = new Dictionary<Power, CardSource>();
            // Lists ongoings anywhere under the receiver's play area, including ones held by other
            // cards. The list shows only while this card is in play and a receiver has been
            // recorded.
            base.SpecialStringMaker.ShowListOfCards(new LinqCardCriteria(delegate (Card c)
            {
                return c.IsAtLocationRecursive(this.GetHighFiveReceiver().PlayArea) && c.IsOngoing && c.IsInPlayAndHasGameText;
            }, () => this.GetStringDescription(), false, false, null, null), null).Condition = () => Card.IsInPlayAndHasGameText && GetHighFiveReceiver() != null;
            // Registers this controller so the engine asks AskIfActivatesEffect, which forwards
            // the question to the copied ongoings.
            base.AddThisCardControllerToList(CardControllerListType.ActivatesEffects);
        }

        /// <summary>
        /// Labels the special string. It falls back to a generic phrase while no receiver is
        /// recorded.
        /// </summary>
        private string GetStringDescription()
        {
            HeroTurnTaker highFiveReceiver = this.GetHighFiveReceiver();
            if (highFiveReceiver == null)
            {
                return "copied ongoing";
            }
            return "ongoing cards in " + highFiveReceiver.Name + "'s play area";
        }

        /// <summary>
        /// Gives the high five and, if another hero receives it, copies and plays that hero's
        /// ongoings. Otherwise it only shows a message.
        /// </summary>
        public override IEnumerator Play()
        {
            List<GiveHighFiveAction> storedResults = new List<GiveHighFiveAction>();
            IEnumerator coroutine = this.GiveHighFiveToAnotherHero(DecisionMaker, storedResults);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            // An empty result list gives null here, which falls through to the message branch.
            GiveHighFiveAction giveHighFiveAction = storedResults.FirstOrDefault();
            if (giveHighFiveAction != null && giveHighFiveAction.DidReceiveHighFive && giveHighFiveAction.HighFiveReceiver != null)
            {
                // Fresh collections so that a later play does not carry over ongoings or power
                // sources from an earlier receiver.
                this._ongoings = new List<Card>();
                this._cardSources = new Dictionary<Power, CardSource>();
                // This must come before AddLastTriggers, which reads the receiver back from the
                // journal.
                this.SetHighFiveReceiver(giveHighFiveAction.HighFiveReceiver.HeroTurnTaker);
                // Called here because the receiver was unknown when triggers are normally added.
                // This is the step that fills _ongoings.
                this.AddLastTriggers();
                // This is a deferred query over _ongoings, so it is re-evaluated each time
                // Contains is called on it below.
                IEnumerable<Card> ongoingsWithPlay = from c in this._ongoings
                    where this.FindCardController(c).DoesHaveActivePlayMethod
                    select c;
                // Lets the decision maker pick among the copied ongoings whose controllers have an
                // active Play method. Each pick is run through PlayOngoing.
                SelectCardsDecision decision = new SelectCardsDecision(this.GameController, DecisionMaker, (Card c) => ongoingsWithPlay.Contains(c), SelectionType.AmbiguousDecision, null, false, null, true, true, false, null, null, null, null, GetCardSource());
                coroutine = this.GameController.SelectCardsAndDoAction(decision, (SelectCardDecision d) => this.PlayOngoing(d.SelectedCard), null, null, null, null);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
                // The copied ongoings without an active Play method are then run through
                // PlayOngoing as well, without a choice.
                foreach (Card ongoing in from c in this._ongoings
                    where !ongoingsWithPlay.Contains(c)
                    select c)
                {
                    coroutine = this.PlayOngoing(ongoing);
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
            }
            else
            {
                coroutine = base.SendMessage("There's no one to high five! Aw, man... Left hangin' again!");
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
        }

        /// <summary>
        /// Runs an ongoing's own Play with this card's source attached and limited to Play.
        /// ShouldSwapCardSources then matches only Play-limited sources while the attachment lasts.
        /// The source is detached afterwards so later actions of the ongoing are not credited to
        /// this card.
        /// </summary>
        private IEnumerator PlayOngoing(Card card)
        {
            CardController cc = this.FindCardController(card);
            CardSource cardSource = this.GetCardSource();
            cardSource.SourceLimitation = CardSource.Limitation.Play;
            cc.AddAssociatedCardSource(cardSource);
            IEnumerator coroutine = cc.Play();
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            cc.RemoveAssociatedCardSource(cardSource);
        }

        /// <summary>
        /// Adds nothing beyond the base triggers until a receiver is recorded, so the copying
        /// machinery only starts from Play.
        /// </summary>
        public override void AddLastTriggers()
        {
            base.AddTriggers();
            HeroTurnTaker highFiveReceiver = this.GetHighFiveReceiver();
            if (highFiveReceiver != null)
            {
                // These list registrations make the engine consult the replacement and power
                // overrides below. AfterDestroyCleanup removes them again.
                base.AddThisCardControllerToList(CardControllerListType.ReplacesCards);
                base.AddThisCardControllerToList(CardControllerListType.ReplacesCardSource);
                base.AddThisCardControllerToList(CardControllerListType.ReplacesTurnTakerController);
                base.AddThisCardControllerToList(CardControllerListType.AddsPowers);
                // Only ongoings whose direct location is the receiver's play area are copied here.
                // Ongoings held under other cards are not, unlike the recursive check in the
                // special string.
                base.AddTrigger<CardEntersPlayAction>((CardEntersPlayAction p) => p.CardEnteringPlay.IsOngoing && p.CardEnteringPlay.Location == highFiveReceiver.PlayArea, (CardEntersPlayAction p) => this.AddOngoingCardEnumerator(p.CardEnteringPlay), TriggerType.Hidden, TriggerTiming.After, ActionDescription.Unspecified, false, true, null, false, null, null);
                // Fires only after an ongoing has really left the receiver's play area. It removes
                // the clones of that card's triggers.
                base.AddTrigger<MoveCardAction>((MoveCardAction p) => p.CardToMove.IsOngoing && p.Origin == highFiveReceiver.PlayArea && p.Destination != highFiveReceiver.PlayArea && p.WasCardMoved, (MoveCardAction p) => this.RemoveOngoingTriggersForCard(p.CardToMove), TriggerType.RemoveTrigger, TriggerTiming.After, ActionDescription.Unspecified, false, true, null, false, null, null);
                // Order matters: sources are attached first, copied when-destroyed triggers are
                // added between these two, and the removal trigger stays last.
                this.AddWhenDestroyedTrigger(ReplaceCardSourceWhenDestroyed, TriggerType.Hidden);
                this._removeCardSourceWhenDestroyedTrigger = this.AddWhenDestroyedTrigger(this.RemoveCardSourceWhenDestroyed, TriggerType.Hidden);
                // Registered before any ongoing is copied. AddOngoingCard keeps re-adding it so it
                // runs after every copied after-destroyed action.
                this.AddAfterDestroyedAction(this.AfterDestroyCleanup);
                // Picks up ongoings that are already in the receiver's play area when the triggers
                // are added.
                this.FindCardsWhere((Card c) => c.Location.IsPlayAreaOf(highFiveReceiver) && c.IsOngoing).ForEach(delegate (Card c)
                {
                    this.AddOngoingCard(c);
                });
            }
        }

        /// <summary>
        /// When this card is destroyed, attaches a WhenDestroyed-limited source of this card to
        /// each copied ongoing that has when-destroyed triggers, so the copied responses resolve as
        /// this card.
        /// </summary>
        private IEnumerator ReplaceCardSourceWhenDestroyed(DestroyCardAction dc)
        {
            foreach (Card ongoing in this._ongoings)
            {
                CardController ongoingController = this.FindCardController(ongoing);
                if (ongoingController.HasWhenDestroyedTriggers)
                {
                    CardSource cardSource = this.GetCardSource();
                    cardSource.SourceLimitation = CardSource.Limitation.WhenDestroyed;
                    ongoingController.AddAssociatedCardSource(cardSource);
                }
            }
            yield return null;
        }

        /// <summary>
        /// The counterpart of ReplaceCardSourceWhenDestroyed. It detaches the WhenDestroyed-limited
        /// sources once the copied responses have run.
        /// </summary>
        private IEnumerator RemoveCardSourceWhenDestroyed(DestroyCardAction dc)
        {
            foreach (Card ongoing in this._ongoings)
            {
                CardController ongoingController = this.FindCardController(ongoing);
                if (ongoingController.HasWhenDestroyedTriggers)
                {
                    CardSource cardSource = this.GetCardSource();
                    cardSource.SourceLimitation = CardSource.Limitation.WhenDestroyed;
                    ongoingController.RemoveAssociatedCardSource(cardSource);
                }
            }
            yield return null;
        }

        /// <summary>
        /// Wraps each of the ongoing's when-destroyed triggers in a response of this card. The
        /// removal trigger is taken out and re-added so it stays after the new triggers.
        /// </summary>
        private void CopyWhenDestroyedTriggers(CardController cc)
        {
            base.RemoveWhenDestroyedTrigger(this._removeCardSourceWhenDestroyedTrigger);
            foreach (ITrigger whenDestroyedTrigger in cc.GetWhenDestroyedTriggers())
            {
                SelfDestructTrigger destroyTrigger = whenDestroyedTrigger as SelfDestructTrigger;
                AddWhenDestroyedTrigger((DestroyCardAction dc) => SetCardSourceLimitationsWhenDestroy(dc, destroyTrigger), destroyTrigger.Types.ToArray());
            }
            base.AddWhenDestroyedTrigger(this._removeCardSourceWhenDestroyedTrigger);
        }

        /// <summary>
        /// Sets a WhenDestroyed limitation, keyed by this controller, on the copied trigger's
        /// controller. It then runs the original response and clears the limitation, so the
        /// limitation exists only during that response.
        /// </summary>
        private IEnumerator SetCardSourceLimitationsWhenDestroy(DestroyCardAction dc, SelfDestructTrigger destroyTrigger)
        {
            if (destroyTrigger.CardSource != null && destroyTrigger.CardSource.CardController != null)
            {
                destroyTrigger.CardSource.CardController.SetCardSourceLimitation(this, CardSource.Limitation.WhenDestroyed);
            }
            IEnumerator coroutine = destroyTrigger.Response(dc);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            if (destroyTrigger.CardSource != null && destroyTrigger.CardSource.CardController != null)
            {
                destroyTrigger.CardSource.CardController.RemoveCardSourceLimitation(this);
                yield return null;
            }
        }

        /// <summary>
        /// Runs the copied card's before-destroy actions with both controllers limited to
        /// BeforeDestroyed and this card's source attached. The limitations and the source are
        /// undone after the actions finish.
        /// </summary>
        private IEnumerator CopyBeforeDestroyedActions(GameAction action, CardController cc)
        {
            CardSource cardSource = base.GetCardSource();
            cc.SetCardSourceLimitation(this, CardSource.Limitation.BeforeDestroyed);
            this.SetCardSourceLimitation(this, CardSource.Limitation.BeforeDestroyed);
            cc.AddAssociatedCardSource(cardSource);
            IEnumerator coroutine = cc.PerformBeforeDestroyActions(action);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            cc.RemoveCardSourceLimitation(this);
            cc.RemoveAssociatedCardSource(cardSource);
            this.RemoveCardSourceLimitation(this);
        }

        /// <summary>
        /// Same pattern as CopyBeforeDestroyedActions, for after-destroyed actions with the
        /// AfterDestroyed limitation.
        /// </summary>
        private IEnumerator CopyAfterDestroyedActions(GameAction action, CardController cc)
        {
            CardSource cardSource = base.GetCardSource();
            cc.AddAssociatedCardSource(cardSource);
            cc.SetCardSourceLimitation(this, CardSource.Limitation.AfterDestroyed);
            this.SetCardSourceLimitation(this, CardSource.Limitation.AfterDestroyed);
            // Actions that are not a DestroyCardAction reach the copied actions as null.
            DestroyCardAction destroyAction = ((action != null && action is DestroyCardAction) ? ((DestroyCardAction)action) : null);
            IEnumerator coroutine = cc.PerformAfterDestroyedActions(destroyAction);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            cc.RemoveCardSourceLimitation(this);
            cc.RemoveAssociatedCardSource(cardSource);
            this.RemoveCardSourceLimitation(this);
        }

        /// <summary>
        /// Takes this controller off the replacement lists so the overrides stop being consulted
        /// once this card is gone. It is kept last among the after-destroyed actions.
        /// </summary>
        private IEnumerator AfterDestroyCleanup(GameAction action)
        {
            base.RemoveThisCardControllerFromList(CardControllerListType.ReplacesCards);
            base.RemoveThisCardControllerFromList(CardControllerListType.ReplacesCardSource);
            base.RemoveThisCardControllerFromList(CardControllerListType.ReplacesTurnTakerController);
            base.RemoveThisCardControllerFromList(CardControllerListType.AddsPowers);
            yield return null;
        }

        /// <summary>
        /// Adds one ongoing to the copy set and mirrors its behaviour on this card:
        /// non-status-effect triggers are cloned with this card's source attached, and its
        /// before-leaves-play, when-destroyed and after-destroyed behaviour is wrapped.
        /// </summary>
        private void AddOngoingCard(Card card)
        {
            this._ongoings.Add(card);
            // Matches by the controller's unreplaced card, so triggers of the ongoing itself are
            // found and clones already made for this card are not.
            foreach (ITrigger trigger in this.FindTriggersWhere((ITrigger t) => t.CardSource.CardController.CardWithoutReplacements == card))
            {
                if (!trigger.IsStatusEffect)
                {
                    ITrigger clone = (ITrigger)trigger.Clone();
                    clone.CardSource.AddAssociatedCardSource(this.GetCardSource());
                    AddTrigger(clone);
                }
            }
            CardController cc = FindCardController(card);
            base.AddBeforeLeavesPlayActions((GameAction ga) => this.CopyBeforeDestroyedActions(ga, cc));
            this.CopyWhenDestroyedTriggers(cc);
            // Removing and re-adding the cleanup keeps it last. For example, with ongoings A and B
            // the after-destroyed list becomes Copy(A), Copy(B), Cleanup.
            this.RemoveAfterDestroyedAction(this.AfterDestroyCleanup);
            this.AddAfterDestroyedAction((GameAction ga) => this.CopyAfterDestroyedActions(ga, cc));
            this.AddAfterDestroyedAction(this.AfterDestroyCleanup);
        }

        /// <summary>
        /// Removes only the clones made for this card, which are the triggers of that card whose
        /// associated sources include this controller. The ongoing's own triggers are left
        /// untouched.
        /// </summary>
        private IEnumerator RemoveOngoingTriggersForCard(Card card)
        {
            this.FindTriggersWhere((ITrigger t) => t.CardSource.Card == card && t.CardSource.AssociatedCardSources.Select((CardSource cs) => cs.CardController).Any((CardController cc) => cc == this)).ForEach(delegate (ITrigger t)
            {
                RemoveTrigger(t);
            });
            yield return null;
        }

        /// <summary>
        /// Wraps AddOngoingCard as a coroutine so it can serve as a trigger response.
        /// </summary>
        private IEnumerator AddOngoingCardEnumerator(Card card)
        {
            this.AddOngoingCard(card);
            yield return null;
        }

        /// <summary>
        /// For actions sourced by this card through a copied ongoing, a reference to that ongoing
        /// returns this card. A reference to the ongoing owner's character card returns this card's
        /// character card, so for example the hero named on the copied card becomes this card's
        /// hero. Any other case returns null, meaning no replacement.
        /// </summary>
        public override Card AskIfCardIsReplaced(Card card, CardSource cardSource = null)
        {
            if (cardSource != null && this._ongoings != null && cardSource.CardController == this && card != CardWithoutReplacements)
            {
                CardController cardController = cardSource.AssociatedCardSources.Select((CardSource cs) => cs.CardController).Where((CardController cc) => this._ongoings.Contains(cc.CardWithoutReplacements)).FirstOrDefault();
                if (cardController != null)
                {
                    if (cardController.CharacterCardsWithoutReplacements.Contains(card))
                    {
                        return CharacterCard;
                    }
                    if (cardController.CardWithoutReplacements == card)
                    {
                        return CardWithoutReplacements;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// If the action comes from this card through a copied ongoing and asks about that
        /// ongoing's owner, it returns this card's turn taker controller. A copied "you draw"
        /// therefore applies to this card's player.
        /// </summary>
        public override TurnTakerController AskIfTurnTakerControllerIsReplaced(TurnTakerController ttc, CardSource cardSource = null)
        {
            if (cardSource != null && this._ongoings != null && cardSource.CardController == this)
            {
                Card card = cardSource.AssociatedCardSources.Select((CardSource cs) => cs.Card).Where((Card a) => this._ongoings.Contains(a)).FirstOrDefault();
                if (card != null && ttc.TurnTaker == card.Owner)
                {
                    return TurnTakerController;
                }
            }
            return null;
        }

        /// <summary>
        /// When the swap rule holds, the last source of this card found among the incoming source's
        /// associated sources takes its place. The incoming source is attached to it unless it is
        /// already there, and this card's sources are stripped from the incoming one so the two do
        /// not reference each other in a loop.
        /// </summary>
        public override CardSource AskIfCardSourceIsReplaced(CardSource cardSource)
        {
            if (cardSource != null && this._ongoings != null && ShouldSwapCardSources(cardSource))
            {
                IEnumerable<CardSource> associatedCardSources = cardSource.AssociatedCardSources;
                CardSource ownCardSource = associatedCardSources.Where((CardSource cs) => cs.CardController == this).LastOrDefault();
                if (!ownCardSource.AssociatedCardSources.Any((CardSource cs) => cs.CardController == cardSource.CardController))
                {
                    ownCardSource.AddAssociatedCardSource(cardSource);
                }
                cardSource.RemoveAssociatedCardSourcesWhere((CardSource cs) => cs.CardController == this);
                return ownCardSource;
            }
            return null;
        }

        /// <summary>
        /// Swaps only when the incoming source comes from a copied ongoing and this card is among
        /// its associated sources. If both sources carry a limitation, the limitations must match.
        /// </summary>
        private bool ShouldSwapCardSources(CardSource cardSource)
        {
            IEnumerable<CardSource> associatedCardSources = cardSource.AssociatedCardSources;
            CardSource ownCardSource = associatedCardSources.Where((CardSource cs) => cs != null && cs.CardController == this).LastOrDefault();
            if (ownCardSource != null)
            {
                bool isOngoingSource = this._ongoings.Contains(cardSource.CardController.CardWithoutReplacements);
                bool isAssociated = associatedCardSources.Select((CardSource cs) => cs.CardController).Contains(this);
                if (isOngoingSource && isAssociated)
                {
                    bool hasSourceLimitation = cardSource.SourceLimitation.HasValue;
                    // While this controller is limited to AfterDestroyed, its own source is marked
                    // AfterDestroyed as well. For example, a Play-limited incoming source then
                    // returns false.
                    if (CardSourceLimitation == CardSource.Limitation.AfterDestroyed)
                    {
                        ownCardSource.SourceLimitation = CardSource.Limitation.AfterDestroyed;
                    }
                    bool ownHasSourceLimitation = ownCardSource.SourceLimitation.HasValue;
                    if (hasSourceLimitation && ownHasSourceLimitation)
                    {
                        return cardSource.SourceLimitation.Value == ownCardSource.SourceLimitation.Value;
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds one Power for each power printed on a copied ongoing that is in play. Each Power
        /// runs the ongoing controller's UsePower, with the ongoing's source attached to this
        /// card's source.
        /// </summary>
        public override IEnumerable<Power> AskIfContributesPowersToCardController(CardController cardController)
        {
            if (cardController == this)
            {
                List<Power> powers = new List<Power>();
                IEnumerable<Card> ongoingsWithPowers = this._ongoings.Where((Card o) => o.HasPowers);
                // Counts the powers of every copied ongoing that has powers, including skipped
                // ones, so indices stay tied to position. If A has two powers but has no game text
                // and B has one, B's power gets index 2.
                int powerIndex = 0;
                for (int i = 0; i < ongoingsWithPowers.Count(); i++)
                {
                    Card card = ongoingsWithPowers.ElementAt(i);
                    for (int j = 0; j < card.NumberOfPowers; j++)
                    {
                        if (card.IsInPlayAndHasGameText)
                        {
                            CardController ongoingController = FindCardController(card);
                            CardSource cardSource = GetCardSource();
                            cardSource.AddAssociatedCardSource(ongoingController.GetCardSource());
                            string description = card.GetPowerDescription(j);
                            // Replaces the owner's identifier token with the Guise token so the
                            // power text names this hero.
                            string oldValue = "{" + card.Owner.Identifier + "}";
                            description = description.Replace(oldValue, "{Guise}");
                            Power power = new Power(DecisionMaker, this, description, ongoingController.UsePower(j), powerIndex, ongoingController, cardSource);
                            powers.Add(power);
                        }
                        powerIndex++;
                    }
                }
                return powers;
            }
            return null;
        }

        /// <summary>
        /// Blocks an action sourced by this card if any of its associated source cards is no longer
        /// in play with game text. Status effect sources are exempt, and an empty associated list
        /// passes because All is true on empty input.
        /// </summary>
        public override bool AskIfActionCanBePerformed(GameAction gameAction)
        {
            if (gameAction.CardSource != null && gameAction.CardSource.CardController == this && gameAction.CardSource.AssociatedCardSources != null && !gameAction.CardSource.IsForStatusEffect && !gameAction.CardSource.AssociatedCardSources.All((CardSource cs) => cs.CardController.CardWithoutReplacements.IsInPlayAndHasGameText))
            {
                return false;
            }
            return true;
        }

        private void SetHighFiveReceiver(HeroTurnTaker htt)
        {
            AddCardPropertyJournalEntry(HIGH_FIVED, htt);
        }

        /// <summary>
        /// Returns null when no receiver is recorded or when the recorded turn taker is not a hero.
        /// </summary>
        private HeroTurnTaker GetHighFiveReceiver()
        {
            TurnTaker cardPropertyJournalEntryTurnTaker = GetCardPropertyJournalEntryTurnTaker(HIGH_FIVED);
            if (cardPropertyJournalEntryTurnTaker != null && cardPropertyJournalEntryTurnTaker != null && cardPropertyJournalEntryTurnTaker.IsHero)
            {
                return cardPropertyJournalEntryTurnTaker.ToHero();
            }
            return null;
        }

        /// <summary>
        /// For a power copied from another controller, attaches this card's source to that
        /// controller for the duration of the use. FinishUsingPower detaches the same stored
        /// instance.
        /// </summary>
        public override void PrepareToUsePower(Power power)
        {
            base.PrepareToUsePower(power);
            if (this.ShouldAssociateThisCard(power))
            {
                this._cardSources.Add(power, GetCardSource());
                power.CopiedFromCardController.AddAssociatedCardSource(this._cardSources[power]);
            }
        }

        public override void FinishUsingPower(Power power)
        {
            base.FinishUsingPower(power);
            if (this.ShouldAssociateThisCard(power))
            {
                power.CopiedFromCardController.RemoveAssociatedCardSource(this._cardSources[power]);
                this._cardSources.Remove(power);
            }
        }

        /// <summary>
        /// True only for powers this controller built with its own source around another
        /// controller, as AskIfContributesPowersToCardController does.
        /// </summary>
        private bool ShouldAssociateThisCard(Power power)
        {
            if (power.CardController == this && power.CardSource != null && power.CardSource.CardController == this)
            {
                return power.CopiedFromCardController != null;
            }
            return false;
        }

        /// <summary>
        /// For this card's own turn taker controller, reports true if any copied ongoing that is in
        /// play activates the effect for its owner, and false otherwise. Other turn taker
        /// controllers get null.
        /// </summary>
        public override bool? AskIfActivatesEffect(TurnTakerController turnTakerController, string effectKey)
        {
            if (turnTakerController == this.TurnTakerController)
            {
                return this._ongoings.Any(delegate (Card c)
                {
                    if (c.IsInPlayAndHasGameText)
                    {
                        bool? activates = this.FindCardController(c).AskIfActivatesEffect(this.FindTurnTakerController(c.Owner), effectKey);
                        return activates.HasValue && activates.Value;
                    }
                    return false;
                });
            }
            return null;
        }
    }
}
