/*
 * Base class for instrument cards. Each subclass fills in two ability keys, two card filters and
 * two flags. The power then activates the first ability on a matching card and, unless stopped,
 * the second ability on a matching card. The constructor shows the matching cards in play, and the
 * flags decide whether the second pick may reuse the first card and whether the power may end
 * early.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.TheArgentAdept
{
    public abstract class InstrumentCardController : CardController
    {
        protected abstract void SetupInstrument();

        public InstrumentCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // This runs before any list is shown, because the criteria fields are null until the
            // subclass sets them. AllowSameCardTwice already holds its initializer value of true
            // here, so a subclass can switch it off.
            this.SetupInstrument();
            base.SpecialStringMaker.ShowListOfCardsInPlay(this.FirstAbilityCriteria, null);
            // Equal descriptions show one list instead of two identical ones, as with two harmony
            // filters.
            if (this.FirstAbilityCriteria.GetDescription(true, null, null) != this.SecondAbilityCriteria.GetDescription(true, null, null))
            {
                base.SpecialStringMaker.ShowListOfCardsInPlay(this.SecondAbilityCriteria, null);
            }
        }

        public override IEnumerator UsePower(int index = 0)
        {
            List<ActivateAbilityDecision> storedResults = new List<ActivateAbilityDecision>();
            IEnumerator coroutine = this.SelectAndActivateAbility(base.HeroTurnTakerController, this.FirstAbilityKey, this.FirstAbilityCriteria, storedResults, this.AllowLessThanTwoActivations);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            bool quit = false;
            // The power stops if no first decision was made while early stopping is allowed and
            // card reuse is not. It also stops if a first decision exists but selected no ability.
            if ((!this.AllowSameCardTwice && this.AllowLessThanTwoActivations && storedResults.Count<ActivateAbilityDecision>() == 0) || (storedResults.Count<ActivateAbilityDecision>() > 0 && storedResults.First<ActivateAbilityDecision>().SelectedAbility == null))
            {
                quit = true;
            }
            if (!quit)
            {
                LinqCardCriteria secondCriteria = this.SecondAbilityCriteria;
                // Card reuse is prevented only when a first decision exists. Without one, the
                // second filter stays as configured.
                if (!this.AllowSameCardTwice && storedResults.Count<ActivateAbilityDecision>() > 0)
                {
                    // The first card is read from storedResults whenever the filter runs. For
                    // example, with two melody picks where card A was chosen first, A is then
                    // rejected.
                    secondCriteria = new LinqCardCriteria((Card c) => this.SecondAbilityCriteria.Criteria(c) && c != storedResults.First<ActivateAbilityDecision>().SelectedAbility.CardController.Card, this.SecondAbilityCriteria.Description, true, false, null, null);
                }
                coroutine = this.SelectAndActivateAbility(base.HeroTurnTakerController, this.SecondAbilityKey, secondCriteria, storedResults, this.AllowLessThanTwoActivations);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
            yield break;
        }

        protected string FirstAbilityKey;

        protected LinqCardCriteria FirstAbilityCriteria;

        protected string SecondAbilityKey;

        protected LinqCardCriteria SecondAbilityCriteria;

        /// <summary>
        /// This flag is passed to both selections and used in the stop check. It is false unless a
        /// subclass sets it.
        /// </summary>
        protected bool AllowLessThanTwoActivations;


        protected bool AllowSameCardTwice = true;
    }
}
