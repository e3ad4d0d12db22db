/*
 * Reverses the order in which heroes take their turns and adds a loss condition. The constructor
 * registers this controller among turn-order changers, and AskIfTurnTakerOrderShouldBeChanged
 * redirects individual transitions. An end-of-turn trigger ends the game as an alternate defeat
 * when any hero character card is flipped, the state the card's text calls incapacitated.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.WagerMaster
{
    public class PlayingDiceWithTheCosmosCardController : CardController
    {
        public PlayingDiceWithTheCosmosCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            base.AddThisCardControllerToList(CardControllerListType.ChangesTurnTakerOrder);
            base.SpecialStringMaker.ShowSpecialString(() => "Hero turn order is reversed.", () => true, null);
            base.SpecialStringMaker.ShowSpecialString(() => "At the end of the villain turn, if any heroes are incapacitated, the heroes lose the game.", () => true, null);
        }

        public override void AddTriggers()
        {
            // The game-over response fires only at the end of this card's own turn, and only when
            // at least one hero character card is flipped at that moment.
            base.AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, new Func<PhaseChangeAction, IEnumerator>(this.GameOverResponse), TriggerType.GameOver, (PhaseChangeAction p) => this.FindCardsWhere((Card c) => c.IsHeroCharacterCard && c.IsFlipped, false).Count() > 0);
        }

        private IEnumerator GameOverResponse(PhaseChangeAction p)
        {
            // The first flipped hero character names the defeat message. If none is found by the
            // time this runs, the generic "A hero" text stays.
            Card incapacitatedHero = this.FindCardsWhere((Card c) => c.IsHeroCharacterCard && c.IsFlipped, false).FirstOrDefault();
            string name = "A hero";
            if (incapacitatedHero != null)
            {
                name = incapacitatedHero.Title;
            }
            IEnumerator coroutine = this.GameOver(EndingResult.AlternateDefeat, name + " is incapacitated. " + base.Card.Title + " causes the heroes to lose the game!", true, null);
            if (this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Returns the turn taker that should come next instead of toTurnTaker, or null to keep the
        /// normal order. Take the order villain, H1, H2, H3, environment. Villain to H1 becomes
        /// villain to H3. H3 steps back by index to H2, and H2 to H1. H1, the first hero, goes on
        /// to the environment.
        /// </summary>
        public override TurnTaker AskIfTurnTakerOrderShouldBeChanged(TurnTaker fromTurnTaker, TurnTaker toTurnTaker)
        {
            IEnumerable<TurnTaker> heroTurnTakers = this.FindTurnTakersWhere((TurnTaker tt) => tt.IsHero);
            TurnTaker firstHero = heroTurnTakers.FirstOrDefault<TurnTaker>();

            // Only the villain-to-first-hero step is redirected, so any other transition out of
            // the villain turn returns null.
            if (fromTurnTaker.IsVillain) //Villain to first hero
            {
                if (toTurnTaker == firstHero)
                {
                    return heroTurnTakers.LastOrDefault<TurnTaker>();
                }
            }
            else if (fromTurnTaker.IsHero) //this goes hero to previous hero
            {
                // The first hero ends the reversed hero sequence, so control passes to the
                // environment instead of stepping back to the villain.
                if (firstHero == fromTurnTaker) //first hero
                {
                    return FindEnvironment().TurnTaker;
                }
                else
                {
                    // The entry just before fromTurnTaker in AllTurnTakers is taken. In the
                    // example above that is the previous hero.
                    int? index = GameController.AllTurnTakers.IndexOf(fromTurnTaker);
                    if(index.HasValue)
                        return GameController.AllTurnTakers.ElementAt(index.Value - 1);
                }
            }
            return null;
        }
    }
}
