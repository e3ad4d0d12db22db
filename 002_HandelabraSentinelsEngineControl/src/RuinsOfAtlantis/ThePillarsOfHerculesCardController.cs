/*
 * Environment card with three effects. While it is in play, every hero gets an extra card play,
 * power use and draw on their turns. It plays the top villain card at the start of every turn. It
 * also lets a hero skip their turn to destroy it. AddTriggers grants the extra phase actions for
 * later turns, while Play grants them at once for the turn in which the card enters. Both loops
 * use the hero list as it stands when they run.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.RuinsOfAtlantis
{
    public class ThePillarsOfHerculesCardController : CardController
    {
        public ThePillarsOfHerculesCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // Each foreach iteration captures its own hero variable, so each trigger matches only
            // that hero's turns.
            foreach (HeroTurnTaker hero in this.GameController.AllHeroes)
            {
                this.AddAdditionalPhaseActionTrigger((TurnTaker tt) => tt == hero, Phase.PlayCard, 1);
                this.AddAdditionalPhaseActionTrigger((TurnTaker tt) => tt == hero, Phase.UsePower, 1);
                this.AddAdditionalPhaseActionTrigger((TurnTaker tt) => tt == hero, Phase.DrawCard, 1);
            }

            // Fires at the start of every turn, whether the turn belongs to the environment, a
            // villain or a hero.
            this.AddStartOfTurnTrigger((TurnTaker tt) => true, this.PlayTheTopCardOfTheVillainDeckWithMessageResponse, TriggerType.PlayCard);
            // Only hero turns can offer the skip. This trigger and the villain-play trigger above
            // both fire on a hero's turn start.
            this.AddStartOfTurnTrigger((TurnTaker tt) => tt.IsHero, this.SkipTurnToDestroyResponse, new TriggerType[] { TriggerType.SkipTurn, TriggerType.DestroyCard });
        }

        public override IEnumerator Play()
        {
            foreach (HeroTurnTaker hero in this.GameController.AllHeroes)
            {
                // They play 1 addition card, use 1 extra power, and draw a card this turn
                IEnumerator powerCoroutine = this.AddAdditionalPhaseActionPlay(hero, Phase.UsePower, 1);
                IEnumerator playCoroutine = this.AddAdditionalPhaseActionPlay(hero, Phase.PlayCard, 1);
                IEnumerator drawCoroutine = this.AddAdditionalPhaseActionPlay(hero, Phase.DrawCard, 1);

                // The three iterators are created first, but none of them runs until it is started
                // or exhausted. They then run in this order: power, play, draw.
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(powerCoroutine);
                    yield return base.GameController.StartCoroutine(playCoroutine);
                    yield return base.GameController.StartCoroutine(drawCoroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(powerCoroutine);
                    base.GameController.ExhaustCoroutine(playCoroutine);
                    base.GameController.ExhaustCoroutine(drawCoroutine);
                    yield return null;
                }
            }

            yield break;
        }

        private IEnumerator SkipTurnToDestroyResponse(PhaseChangeAction phaseChange)
        {
            List<YesNoDecision> storedResults = new List<YesNoDecision>();

            // Repeats the trigger's hero test. It then finds the controller of the hero whose turn
            // is starting, so that player, rather than the default decision maker, answers the
            // question.
            if (phaseChange.ToPhase.TurnTaker.IsHero)
            {
                HeroTurnTakerController ttc = this.GameController.FindHeroTurnTakerController(phaseChange.ToPhase.TurnTaker.ToHero());

                IEnumerator yesNoChoice = this.MakeYesNoAmountDecision(ttc, SelectionType.SkipTurn, 1, false, false, storedResults);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(yesNoChoice);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(yesNoChoice);
                    yield return null;
                }

                // A "no" answer leaves both the card and the turn as they are.
                if (this.DidPlayerAnswerYes(storedResults))
                {
                    // The card is destroyed before the turn is skipped, so it is already gone when
                    // the next turn's start-of-turn triggers run.
                    IEnumerator destroyThisCard = base.DestroyCard(this.Card);
                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(destroyThisCard);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(destroyThisCard);
                        yield return null;
                    }
                    IEnumerator finishTurn = this.SkipToNextTurn(null);
                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(finishTurn);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(finishTurn);
                        yield return null;
                    }
                }
            }

            yield break;
        }
    }
}
