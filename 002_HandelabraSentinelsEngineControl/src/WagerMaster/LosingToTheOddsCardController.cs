/*
 * At the end of its owner's turn, this card checks every hero target in play that has game text.
 * If each one has even current HP below its maximum, it announces a hero win and ends the game as
 * an alternate victory. Otherwise the decision maker selects and destroys one non-villain target
 * with 4 or fewer HP.
 */
using System.Collections;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.WagerMaster
{
    public class LosingToTheOddsCardController : CardController
    {
        public LosingToTheOddsCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowSpecialString(() => "At the end of the villain turn, if each hero target has an even amount of current HP but less than their maximum HP, the heroes win the game.");
            SpecialStringMaker.ShowHitPoints((c) => c.IsHero);
        }

        public override void AddTriggers()
        {
            AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, GameOverOrDestroyTarget, TriggerType.DestroyCard);
        }

        private IEnumerator GameOverOrDestroyTarget(PhaseChangeAction p)
        {
            // All is true on an empty sequence, so with no hero targets in play the heroes win.
            // Hero targets at 10 of 12 and 6 of 30 HP win. A target at 12 of 12 (at maximum) or 11
            // of 12 (odd) blocks the win.
            if (FindCardsWhere((c) => c.IsInPlayAndHasGameText && c.IsHero && c.IsTarget).All((c) => { return c.HitPoints.Value.IsEven() && !(c.HitPoints.Value == c.MaximumHitPoints.Value); }))
            {
                IEnumerator coroutine = SendMessage("All hero targets have an even amount of HP which is less than their maximum HP. " + Card.Title + " causes the heroes to win!", Priority.Critical, showCardSource: true);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
                coroutine = GameOver(EndingResult.AlternateVictory, "Heroes win!");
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
            else
            {
                // Only villains are excluded, so hero and environment targets qualify; !(HP > 4)
                // admits a target at exactly 4 HP but not one at 5.
                IEnumerator coroutine = SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria((c) => !c.IsVillain && c.IsTarget && !(c.HitPoints.Value > 4), "non-villain targets with 4 or fewer HP", false));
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
    }
}
