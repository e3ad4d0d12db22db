/*
 * Shared base for title cards, which wait in the title play area until a game action grants them
 * to a card, then move beneath that card. The generic subclass listens for actions of type T that
 * pass GameActionCriteria and gathers candidates through TitleGrantedToWhom. GrantTitle<T> then
 * picks one candidate, asking for a choice when there are several. GrantTitle(Card) drops the
 * waiting triggers, moves the title beneath the chosen card and adds the granted effect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.KaargraWarfang
{

    public abstract class TitleCardController : BloodswornCardController
    {
        /// <summary>
        /// Adds the effect a title gives while it lies below a card. It is called after the move in
        /// GrantTitle and from AddTriggers when the title is already below a card.
        /// </summary>
        protected abstract void AddTitleGrantedTriggers();

        public TitleCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

     

        public IEnumerator GrantTitle<T>(T action, Func<T, List<Card>, IEnumerator> determineWho) where T : GameAction
        {
            List<Card> storedResults = new List<Card>();
            IEnumerator

            coroutine = determineWho(action, storedResults);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
            }

            Card theChosenOne = storedResults.FirstOrDefault();
            // With no candidates, theChosenOne stays null and GrantTitle(Card) does nothing; with
            // exactly one candidate, it is used without a prompt.
            if (storedResults.Count() > 1)
            {
                List<SelectCardDecision> storedDecision = new List<SelectCardDecision>();
                // The choice is made by the decision maker of the first candidate's controller.
                IEnumerator selectCardCoroutine = SelectCard(base.FindCardController(theChosenOne).DecisionMaker, SelectionType.MoveCardBelowCard, storedResults, storedDecision, false);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(selectCardCoroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(selectCardCoroutine);
                }
                Card actionChosen = GetSelectedCard(storedDecision);
                // If nothing was selected, the first candidate is kept.
                if (actionChosen != null)
                {
                    theChosenOne = actionChosen;
                }
            }
            coroutine = GrantTitle(theChosenOne);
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

        public IEnumerator GrantTitle(Card theChosenOne)
        {
            if (theChosenOne != null)
            {
                // A flipped hero character card cannot take a title, nor can a card that is out of
                // play or has no game text; in those cases the title stays put with its triggers
                // untouched.
                bool flipped = theChosenOne.IsHeroCharacterCard && theChosenOne.IsFlipped;
                if (theChosenOne.IsInPlayAndHasGameText && !flipped)
                {
                    // Triggers are removed before the move so the waiting grant trigger cannot
                    // fire again. The granted triggers are added only after the move because they
                    // look up the card this title is below.
                    this.RemoveAllTriggers(true, true, true, false, false);
                    this.RemoveInhibitor();
                    IEnumerator coroutine = MoveCard( this.Card, theChosenOne.BelowLocation, false, false, false, true);
                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(coroutine);
                    }
                    this.AddTitleGrantedTriggers();
                }
            }
            yield break;
        }
    }

    public abstract class TitleCardController<T> : TitleCardController where T : GameAction
    {
        public TitleCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        /// <summary>
        /// Subclass constructors assign both properties, and AddTriggers passes them to the engine,
        /// so both must be set before triggers are added.
        /// </summary>
        protected Func<T, bool> GameActionCriteria { get; set; }
        protected Func<T, List<Card>, IEnumerator> TitleGrantedToWhom { get; set; }

        public override IEnumerator DeterminePlayLocation(List<MoveCardDestination> storedResults, bool isPutIntoPlay, List<IDecision> decisionSources, Location overridePlayArea = null, LinqTurnTakerCriteria additionalTurnTakerCriteria = null)
        {
            // The overridePlayArea argument is not consulted; this method always reports the title
            // play area.
            storedResults.Add(new MoveCardDestination(TitleDeckPlayArea));
            yield return null;
        }

        public override void AddTriggers()
        {
            Card card = GetCardThisCardIsBelow();
            if (card == null)
            {
                AddTrigger<T>(GameActionCriteria, (T t) => GrantTitle(t, TitleGrantedToWhom), new TriggerType[2]
                {
            TriggerType.RemoveTrigger,
            TriggerType.AddTrigger
                }, TriggerTiming.After);
            }
            else
            {
                AddTitleGrantedTriggers();
            }
        }


    }

}
