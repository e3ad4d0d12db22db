/*
 * Offers the hero a choice between two effects and runs the one picked. One destroys an ongoing
 * card; the other picks an active hero and moves an ongoing card from that hero's trash onto their
 * deck. Each effect is a private coroutine wrapped in a Function, so SelectAndPerformFunction
 * decides which one executes. Every engine step uses the same branch: it is started through the
 * controller under Unity coroutines, and exhausted inline otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.TheVisionary
{
    public class MentalDivergenceCardController : CardController
    {
        //======================================================
        // Destroy 1 ongoing card OR Take 1 ongoing card from a
        //  hero trash and put it on top of that hero's deck
        //======================================================

        public MentalDivergenceCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator UsePower(int index = 0)
        {
            //Destroy 1 ongoing card OR take 1 ongoing card
            var Functions = new[]
            {
                new Function(HeroTurnTakerController, "Destroy 1 ongoing card", SelectionType.DestroyCard, DestroyOngoingCard),
                new Function(HeroTurnTakerController, "Take 1 ongoing card from a hero trash and put it on top of that hero's deck", SelectionType.MoveCard, MoveOngoingCard)
            };
            IEnumerator selectActionE = base.SelectAndPerformFunction(base.HeroTurnTakerController, Functions, false);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(selectActionE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(selectActionE);
                yield return null;
            }
        }

        private IEnumerator DestroyOngoingCard()
        {
            // The criteria only checks IsOngoing and places no limit on whose card it is, so
            // ongoing cards from any deck are candidates.
            IEnumerator destroyE = this.SelectAndDestroyCard(this.HeroTurnTakerController, new LinqCardCriteria((Card c) => c.IsOngoing, "ongoing", true, false));
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(destroyE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(destroyE);
                yield return null;
            }
            yield return null;
        }

        private IEnumerator MoveOngoingCard()
        {
            List<SelectTurnTakerDecision> selectHero = new List<SelectTurnTakerDecision>();
            // Only hero turn takers that are neither incapacitated nor out of the game can be
            // picked, and the choice is recorded in selectHero.
            IEnumerator selectHeroE = this.SelectHeroTurnTaker(HeroTurnTakerController, SelectionType.MoveCard, selectHero, heroCriteria: new LinqTurnTakerCriteria((TurnTaker tt) => tt.IsHero && !tt.ToHero().IsIncapacitatedOrOutOfGame, "active heroes"));
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(selectHeroE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(selectHeroE);
                yield return null;
            }

            // If no hero was selected, for example because none qualified, nothing is moved.
            if (selectHero.Count() > 0 && selectHero.FirstOrDefault().SelectedTurnTaker != null)
            {
                TurnTaker heroTurnTaker = selectHero.FirstOrDefault().SelectedTurnTaker;
                // The only destination is the chosen hero's own deck, so the player picks which
                // card moves but not where it goes.
                MoveCardDestination[] moveCardDestination = new MoveCardDestination[] { new MoveCardDestination(heroTurnTaker.Deck, false, false, false) };
                // The source is that same hero's trash, filtered to ongoing cards, so a card
                // always returns to the deck it came from.
                IEnumerator moveE = this.SelectCardFromLocationAndMoveIt(this.HeroTurnTakerController, heroTurnTaker.Trash, new LinqCardCriteria((Card card) => card.IsOngoing, "ongoing"), moveCardDestination);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(moveE);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(moveE);
                    yield return null;
                }
            }
            yield return null;
        }
    }
}
