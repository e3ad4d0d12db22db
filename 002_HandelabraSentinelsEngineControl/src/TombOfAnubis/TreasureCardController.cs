/*
 * Abstract base for treasures. When any trial card is destroyed, a hero is selected and this card
 * moves to that hero's play area. Its power then runs the subclass's TreasurePower for the hero
 * who owns that play area. Ownership is not stored; UsePower derives the hero again from the
 * card's current location on every use.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.TombOfAnubis
{
    public abstract class TreasureCardController : CardController
    {
        public TreasureCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }
        public override void AddTriggers()
        {
            // Whenever a trial card is destroyed, move this card.
            AddTrigger<DestroyCardAction>((DestroyCardAction d) => d.CardToDestroy.Card.IsTrial && d.WasCardDestroyed,
                MoveToPlayAreaResponse,
                TriggerType.MoveCard, TriggerTiming.After);
        }

        private IEnumerator MoveToPlayAreaResponse(DestroyCardAction destroy)
        {
            List<SelectTurnTakerDecision> storedResults = new List<SelectTurnTakerDecision>();
            // The criteria limit choices to heroes that are neither incapacitated nor out of the
            // game.
            IEnumerator coroutine = SelectHeroTurnTaker(null, SelectionType.MoveCardToPlayArea, storedResults, true, false, new LinqTurnTakerCriteria((TurnTaker tt) => !tt.IsIncapacitatedOrOutOfGame, "active heroes"));
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            // Nothing moves when no hero is selected. The trigger fires again on every later trial
            // destruction, even after the card already sits in a hero's play area.
            if (DidSelectTurnTaker(storedResults))
            {
                HeroTurnTaker heroToPlaceCardInPlayArea = storedResults.FirstOrDefault().SelectedTurnTaker.ToHero();
                // Move that card to the decider's play area.
                coroutine = MoveCard(this.Card, heroToPlaceCardInPlayArea.PlayArea);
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

        public override IEnumerator UsePower(int index = 0)
        {
            // The hero is whoever owns the card's current location, so after a move the power
            // follows the new holder. The IsHero check makes the power do nothing while the card
            // is in a location without a hero owner.
            TurnTaker hero = this.Card.Location.OwnerTurnTaker;
            if (hero.IsHero)
            {
                IEnumerator coroutine = TreasurePower(hero);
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
        /// <summary>
        /// Each treasure implements this with its effect for the given hero; it is called only from
        /// UsePower, after the hero check.
        /// </summary>
        protected abstract IEnumerator TreasurePower(TurnTaker hero);
    }
}
