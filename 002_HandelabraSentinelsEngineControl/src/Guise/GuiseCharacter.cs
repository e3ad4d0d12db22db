using System;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.Guise
{
	/*
	 * Best Card Ever
	 * Draw 2 cards. {Guise} deals 1 target 2 melee damage, then regains 1 HP. You may play a card.
	 */
	public class BestCardEverCardController : CardController
	{
		public BestCardEverCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

        public override IEnumerator Play()
        {
            // draw 2 cards
            IEnumerator drawCoroutine = this.DrawCards(this.HeroTurnTakerController, 2);
            // In Unity the coroutine is yielded so the engine can animate each step; otherwise it
            // is run to completion on the spot. Every step in these cards uses this pair, and each
            // must finish before the next begins.
            if (this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(drawCoroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(drawCoroutine);
            }

            // need to check for after draw trigger
            if (!HeroTurnTaker.IsIncapacitatedOrOutOfGame)
            {
                // deal damage to a target
                drawCoroutine = this.SelectTargetAndDealDamage(this.CharacterCard, 2, DamageType.Melee);
                if (this.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(drawCoroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(drawCoroutine);
                }
            }

            // Each later step rechecks incapacitation, because the draw or damage before it can
            // set off effects that take the hero out.
            if (!HeroTurnTaker.IsIncapacitatedOrOutOfGame)
            {
                // regain 1 HP
                drawCoroutine = this.GainHP(this.CharacterCard, 1);
                if (this.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(drawCoroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(drawCoroutine);
                }
            }

            // allow yes or no decision before play a card
            if (!HeroTurnTaker.IsIncapacitatedOrOutOfGame)
            {
                List<YesNoDecision> storedResults = new List<YesNoDecision>();
                drawCoroutine = this.MakeYesNoDecision(this.DecisionMaker, SelectionType.HandsUpYellWoo, false, null, storedResults);
                if (this.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(drawCoroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(drawCoroutine);
                }

                // The card play is offered only after a yes answer; a no, or no decision at all,
                // ends the card.
                if (this.DidPlayerAnswerYes(storedResults))
                {
                    drawCoroutine = this.SelectAndPlayCardFromHand(this.HeroTurnTakerController, true);
                    if (this.UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(drawCoroutine);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(drawCoroutine);
                    }
                }
            }

            yield break;
        }
	}

    /*
        Blatant Reference
        At the end of each hero turn, you may discard a card. 
        If you do, {Guise} deals 1 target 1 projectile damage.
     */
    public class BlatantReferenceCardController : GuiseOngoingCardController
    {
        public BlatantReferenceCardController(Card card, TurnTakerController ttc) : base(card, ttc) { }

        public override void AddTriggers()
        {
            // This fires at the end of every hero's turn, not just Guise's.
            this.AddEndOfTurnTrigger((TurnTaker tt) => tt.IsHero, this.DiscardToDealDamageResponse, new TriggerType[] { TriggerType.DealDamage });

            // The base class adds the start-of-turn self-destruction, so every subclass must call
            // this or the card stays in play.
            base.AddTriggers();
        }

        private IEnumerator DiscardToDealDamageResponse(PhaseChangeAction p)
        {
            List<DiscardCardAction> storedResults = new List<DiscardCardAction>();

            IEnumerator discardCoroutine = this.SelectAndDiscardCard(this.DecisionMaker, optional: true, storedResults: storedResults);
            if (this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(discardCoroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(discardCoroutine);
            }

            // Damage follows only if a card was actually discarded. Declining, or having nothing
            // to discard, skips it.
            if(this.DidDiscardCards(storedResults, 1))
            {
                discardCoroutine = this.SelectTargetAndDealDamage(this.CharacterCard, 1, DamageType.Projectile);
                if (this.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(discardCoroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(discardCoroutine);
                }
            }
        }
    }

    /*
        Gimmicky Character
        Discard the top card of a deck. {Guise} regains 1 HP for each target discarded this way.
        You may play a card.
     */
    public class GimmickyCharacterCardController : CardController
    {
        public GimmickyCharacterCardController(Card card, TurnTakerController ttc) : base(card, ttc) { }

        public override IEnumerator Play()
        {
            List<MoveCardAction> storedResults = new List<MoveCardAction>();

            // discard the top card of a deck
            IEnumerator discardCoroutine = this.DiscardTopCards(this.DecisionMaker, new LinqTurnTakerCriteria(), (TurnTaker tt) => tt.Deck, 1, null, storedResults, null, null, this.TurnTaker);
            if (this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(discardCoroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(discardCoroutine);
            }

            // Only moves that happened and cards that are targets count. An empty deck, or a
            // discarded non-target, gives 0 and the "Whoops" branch.
            IEnumerable<Card> targetsDiscarded = from m in storedResults where m.WasCardMoved && m.CardToMove.IsTarget select m.CardToMove;

            // a target was discarded
            if(targetsDiscarded.Count() > 0)
            {
                // gain 1 HP for each target discarded
                discardCoroutine = this.SendMessage(this.Card.Title + " discarded " + (from c in targetsDiscarded select c.Title).ToCommaList(true, false) + ".", Priority.Medium, targetsDiscarded, false);
                if (this.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(discardCoroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(discardCoroutine);
                }

                // One HP per counted target. With a single card discarded this is 1 when it was a
                // target.
                discardCoroutine = this.GainHP(this.CharacterCard, targetsDiscarded.Count());
                if (this.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(discardCoroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(discardCoroutine);
                }
            }
            else
            {
                discardCoroutine = this.SendMessage(this.Card.Title + " did not discard any targets! " + this.CharacterCard.Title + " does not gain any HP. Whoops!", Priority.High, null, false);
                if (this.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(discardCoroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(discardCoroutine);
                }
            }

            // you may play a card
            discardCoroutine = this.SelectAndPlayCardFromHand(this.HeroTurnTakerController, true);
            if (this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(discardCoroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(discardCoroutine);
            }

            yield break;
        }
    }

    /*
        Gritty Reboot
        At the start of your turn, destroy this card.
        Whenever {Guise} is dealt damage, draw a card.
     */
    public class GrittyRebootCardController : GuiseOngoingCardController
    {
        public GrittyRebootCardController(Card card, TurnTakerController ttc) : base(card, ttc) { }

        public override void AddTriggers()
        {
            // after your character is dealt damage, draw a card
            this.AddTrigger((DealDamageAction dd) => dd.DidDealDamage && dd.Target == this.CharacterCard, 
                (DealDamageAction dd) => this.DrawCard(this.HeroTurnTaker, true, null, true), new TriggerType[] { TriggerType.DrawCard }, 
                TriggerTiming.After);

            base.AddTriggers();
        }
    }

    /*
        Base for Guise's ongoing cards.
        At the start of your turn, destroy this card.
     */
    public class GuiseOngoingCardController : CardController
    {
        public GuiseOngoingCardController(Card card, TurnTakerController ttc) : base(card, ttc) { }

        public override void AddTriggers()
        {
            // at the start of your turn, destroy this card
            this.AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, this.DestroyThisCardResponse, TriggerType.DestroyCard);
        }
    }

    /*
        Guise, The Barbarian
        At the start of your turn, destroy this card.
        Increase damage dealt by {Guise} by 2.
     */
    public class GuiseTheBarbarianCardController : GuiseOngoingCardController
    {
        public GuiseTheBarbarianCardController(Card card, TurnTakerController ttc) : base(card, ttc) { }

        public override void AddTriggers()
        {
            // increase damage dealt by {Guise} by 2
            this.AddIncreaseDamageTrigger((DealDamageAction dd) => dd.DamageSource.IsSameCard(this.CharacterCard), 2);

            base.AddTriggers();
        }
    }

    /*
        Lemme See That...
        When this card enters play, put it next to an equipment card in play. If there is none, play air guitar
        and put this card in the trash.
        While this card is next to an equipment card, {Guise} uses that card in place of its owner.
        When the card this card is next to leaves play, move this card to that card's play area.
        At the start of your turn, play air guitar and destroy this card.
     */
    public class LemmeSeeThatCardController : CardController
    {
        // set while this card is leaving play
        bool _isLeavingPlay = false;
        public LemmeSeeThatCardController(Card card, TurnTakerController ttc) : base(card, ttc) { }
        public override bool AllowFastCoroutinesDuringPretend { get { return false; } }

        public override IEnumerator DeterminePlayLocation(List<MoveCardDestination> storedResults, bool isPutIntoPlay, List<IDecision> decisionSources, Location overridePlayArea = null, LinqTurnTakerCriteria additionalTurnTakerCriteria = null)
        {
            // select an equipment in play
            CardSource cardSource = this.GetCardSource();
            // Only equipment in play that is visible to this card's source can be chosen. The same
            // criteria decide whether the trash fallback is taken.
            LinqCardCriteria cardCriteria = new LinqCardCriteria((Card c) => (c.IsInPlay && this.IsEquipment(c) && this.GameController.IsCardVisibleToCardSource(c, cardSource)), "equipment", false);

            if (base.FindCardsWhere(cardCriteria).Count() > 0)
            {
                IEnumerator selectCoroutine = this.SelectCardThisCardWillMoveNextTo(cardCriteria, storedResults, isPutIntoPlay, decisionSources);
                if (this.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(selectCoroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(selectCoroutine);
                }
            }
            else
            {
                IEnumerator messageCoroutine = this.SendMessage("I'm a one man band! Air guitar solo!", Priority.Medium, null, true);
                if (this.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(messageCoroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(messageCoroutine);
                }

                IEnumerator playCoroutine = this.PlayAirGuitar(this.HeroTurnTakerController);
                if (this.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(playCoroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(playCoroutine);
                }

                // With no equipment to go next to, the destination is Guise's trash rather than a
                // play area, so Play below finds no card next to this one and does nothing.
                storedResults.Add(new MoveCardDestination(this.TurnTaker.Trash));

                messageCoroutine = this.SendMessage("There are no equipment in play to put Lemme See That... next to. Moving it to Guise's trash.", Priority.Low, null, true);
                if (this.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(messageCoroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(messageCoroutine);
                }
            }

            yield break;
        }

        public override IEnumerator Play()
        {
            // This is null when the card went to the trash because no equipment was in play.
            if (this.GetCardThisCardIsNextTo() != null)
            {
                // get the card controller for this equipment
                CardController otherCardController = this.FindCardController(this.GetCardThisCardIsNextTo());

                // if it doesn't have its own special functionality just play it normally
                if (!otherCardController.DoesHaveActivePlayMethod)
                {
                    IEnumerator otherCoroutine = otherCardController.Play();
                    if (this.UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(otherCoroutine);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(otherCoroutine);
                    }
                }
            }

            yield break;
        }

        public override void AddTriggers()
        {
            // when the equipment is used, this card's controller uses it instead
            this.AddThisCardControllerToList(CardControllerListType.ReplacesCards);
            this.AddThisCardControllerToList(CardControllerListType.ReplacesTurnTakerController);

            // The match is on the action's immediate CardSource, so only actions started by the
            // card this card is next to get this card's source attached as associated.
            // AskIfTurnTakerControllerIsReplaced relies on that chain.
            this.AddTrigger((GameAction ga) => ga.CardSource != null && ga.CardSource.Card == this.GetCardThisCardIsNextTo(), 
                this.AddThisAsAssociatedCardSource, 
                TriggerType.Hidden, 
                TriggerTiming.Before);

            // when the card this card is next to leaves play, move this card to that card's play area
            this.AddIfTheCardThatThisCardIsNextToLeavesPlayMoveItToTheirPlayAreaTrigger(false);

            // at the start of your turn, play air guitar and destroy this card
            this.AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, this.PlayAirGuitarAndDestroyResponse, new TriggerType[] { TriggerType.Other, TriggerType.DestroyCard });

            this.AddBeforeLeavesPlayActions((GameAction ga) => this.ExecuteSpecialActionsResponse(ga));
        }

        private IEnumerator ExecuteSpecialActionsResponse(GameAction ga)
        {
            // While this flag is true, both Ask overrides return null, so the equipment's Play
            // below runs without Guise standing in for its owner.
            this._isLeavingPlay = true;

            // get the card controller for this equipment
            CardController otherCardController = this.FindCardController(this.GetCardThisCardIsNextTo());

            // if it doesn't have its own special functionality just play it
            if (otherCardController != null && !otherCardController.DoesHaveActivePlayMethod && this.IsEquipment(otherCardController.Card))
            {
                IEnumerator otherCoroutine = otherCardController.Play();
                if (this.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(otherCoroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(otherCoroutine);
                }
            }

            this._isLeavingPlay = false;

            // Removal comes after the flag is cleared and the equipment has played. Once removed,
            // this controller is no longer consulted for replacements.
            this.RemoveThisCardControllerFromList(CardControllerListType.ReplacesCards);
            this.RemoveThisCardControllerFromList(CardControllerListType.ReplacesTurnTakerController);

            yield break;
        }

        private IEnumerator PlayAirGuitarAndDestroyResponse(PhaseChangeAction p)
        {
            // play air guitar
            IEnumerator airGuitarCoroutine = this.PlayAirGuitar(this.HeroTurnTakerController);
            if (this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(airGuitarCoroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(airGuitarCoroutine);
            }

            // destroy self
            airGuitarCoroutine = this.DestroyCard(this.Card, false);
            if (this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(airGuitarCoroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(airGuitarCoroutine);
            }

            yield break;
        }

        private IEnumerator AddThisAsAssociatedCardSource(GameAction ga)
        {
            ga.CardSource.AddAssociatedCardSource(this.GetCardSource());
            yield return null;
            yield break;
        }

        // the equipment's owner's character cards are replaced by this card's character card
        public override Card AskIfCardIsReplaced(Card card, CardSource cardSource)
        {
            // if we are leaving play we need to count as the original type of card so other responses can deal with us properly
            if (!this._isLeavingPlay)
            {
                if (cardSource != null)
                {
                    Card cardThisCardIsNextTo = this.GetCardThisCardIsNextTo();
                    Card cardWithoutReplacements = cardSource.CardController.CardWithoutReplacements;

                    // we are in play and the equipment this card is next to is asking for one of its owner's character cards
                    if (cardThisCardIsNextTo != null && IsEquipment(cardThisCardIsNextTo) && cardWithoutReplacements != null && cardWithoutReplacements == cardThisCardIsNextTo && (cardThisCardIsNextTo.Owner.CharacterCards).Contains(card))
                    {
                        return this.CharacterCard;
                    }
                }
            }

            return null;
        }

        // make us the controller instead of the equipment's owner
        public override TurnTakerController AskIfTurnTakerControllerIsReplaced(TurnTakerController ttc, CardSource cardSource)
        {
            // if we are leaving play we need to count as the original type of card so other responses can deal with us properly
            if (!this._isLeavingPlay)
            {
                // Sources owned by this card's owner and sources that disallow replacements are
                // never redirected, so Guise's own cards keep their normal controller.
                if (cardSource != null && cardSource.Card.Owner != this.Card.Owner && cardSource.AllowReplacements)
                {
                    Card cardThisCardIsNextTo = this.GetCardThisCardIsNextTo();
                    Card cardWithoutReplacements = cardSource.CardController.CardWithoutReplacements;
                    // The most recent decision maker found up the source chain decides whether
                    // this card may take over.
                    HeroTurnTakerController mostRecentDecisionMaker = cardSource.FindMostRecentDecisionMaker();
                    // The replacement applies only when no decision maker is recorded or the
                    // latest one is Guise's unreplaced controller, so a choice already made by
                    // another hero keeps that hero in control.
                    bool noReplacementDecisionMaker = mostRecentDecisionMaker == null || mostRecentDecisionMaker == this.TurnTakerControllerWithoutReplacements;

                    // we are in play and the turn taker asked for is the owner of the equipment this card is next to
                    if (cardThisCardIsNextTo != null && IsEquipment(cardThisCardIsNextTo) && cardWithoutReplacements != null && ttc.TurnTaker == cardThisCardIsNextTo.Owner && noReplacementDecisionMaker)
                    {
                        // the equipment itself is asking, so we should step in
                        if (cardWithoutReplacements == cardThisCardIsNextTo)
                        {
                            return this.TurnTakerController;
                        }
                        else
                        {
                            // some other card that is associated with this card up the chain is asking
                            if (cardSource.CardSourceChain.Any((CardSource cs) => cs.CardController == this))
                            {
                                return this.TurnTakerController;
                            }
                        }
                    }
                }
            }

            return null;
        }

        public override bool UseDecisionMakerAsCardOwner
        {
            get { return true; }
        }
    }

    /*
        Look What I Found
        {Guise} deals 1 target 3 melee damage. 
        If that target is still in play, increase the next damage dealt by {Guise} by 1.
     */
    public class LookWhatIFoundCardController : CardController
    {
        public LookWhatIFoundCardController(Card card, TurnTakerController ttc) : base(card, ttc) { }

        public override IEnumerator Play()
        {
            List<DealDamageAction> storedResults = new List<DealDamageAction>();
            IEnumerator damageCoroutine = this.SelectTargetAndDealDamage(this.CharacterCard, 3, DamageType.Melee, storedResults: storedResults);
            if (this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(damageCoroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(damageCoroutine);
            }

            // the target is still in play
            if (storedResults.Any((DealDamageAction dd) => dd.Target.IsInPlayAndHasGameText && dd.Target.IsTarget))
            {
                // the next damage dealt by the guise is increased by 1
                IncreaseDamageStatusEffect statusEffect = new IncreaseDamageStatusEffect(1);
                statusEffect.SourceCriteria.IsSpecificCard = this.CharacterCard;
                // One use makes this apply only to the next damage Guise deals, not to every
                // damage.
                statusEffect.NumberOfUses = 1;
                damageCoroutine = this.AddStatusEffect(statusEffect, true);
                if (this.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(damageCoroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(damageCoroutine);
                }
            }

            yield break;
        }
    }

    /*
        Retcon
        Destroy 1 Ongoing or Environment card. Then, draw a card or play a card.
     */
    public class RetconCardController : CardController
    {
        public RetconCardController(Card card, TurnTakerController ttc) : base(card, ttc) { }

        public override IEnumerator Play()
        {
            // select a card to destroy
            IEnumerator destroyCoroutine = this.SelectAndDestroyCard(this.DecisionMaker, new LinqCardCriteria((Card c) => c.IsEnvironment || c.IsOngoing, "ongoing or environment", true), false);
            if (this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(destroyCoroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(destroyCoroutine);
            }

            // draw or play a card
            destroyCoroutine = this.DrawACardOrPlayACard(this.DecisionMaker, true);
            if (this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(destroyCoroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(destroyCoroutine);
            }

            yield break;
        }
    }

    /*
        Say Cheese
        {Guise} deals 1 target 1 cold damage. If that target is still in play with 5 or fewer HP, you may play a card.
     */
    public class SayCheeseCardController : CardController
    {
        public SayCheeseCardController(Card card, TurnTakerController ttc) : base(card, ttc) { }

        public override IEnumerator Play()
        {
            List<DealDamageAction> storedResults = new List<DealDamageAction>();
            IEnumerator damageCoroutine = this.SelectTargetAndDealDamage(this.CharacterCard, 1, DamageType.Cold, storedResults: storedResults);
            if (this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(damageCoroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(damageCoroutine);
            }

            // the target is still in play and has 5 or fewer HP
            if (storedResults.Any((DealDamageAction dd) => dd.Target.IsInPlayAndHasGameText && dd.Target.IsTarget && !(dd.Target.HitPoints.Value > 5)))
            {
                // you may play a card
                damageCoroutine = this.SelectAndPlayCardFromHand(this.DecisionMaker, true);
                if (this.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(damageCoroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(damageCoroutine);
                }
            }

            yield break;
        }
    }
}
