/*
 * Registers an end-of-turn response that has the decision maker destroy a hero ongoing card and
 * then an equipment card. Each outcome goes into its own list of DestroyCardAction results. After
 * both selections, the card destroys itself if either list shows a destruction.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.ErmineTeam
{
    public class ImpromptuHeistCardController : CardController
    {
        public ImpromptuHeistCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            base.AddEndOfTurnTrigger((tt) => tt == base.TurnTaker, DestroyResponse, TriggerType.DestroyCard, null);
        }

        //At the end of your turn, destroy 1 ongoing card and 1 equipment card. If either card is destroyed, this card is also destroyed.
        private IEnumerator DestroyResponse(PhaseChangeAction p)
        {
            // SelectAndDestroyCard records into this list, so DidDestroyCard can inspect the
            // ongoing outcome after the equipment step has also run.
            List<DestroyCardAction> ongoingDestroyResults = new List<DestroyCardAction>();
            IEnumerator coroutine = SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria((c) => c.IsHero && c.IsOngoing, "ongoing hero"), false, ongoingDestroyResults);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            // A separate list keeps the two outcomes apart, so each can be judged on its own.
            List<DestroyCardAction> equipmentDestroyResults = new List<DestroyCardAction>();

            coroutine = SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria((c) => IsEquipment(c), "equipment"), false, equipmentDestroyResults);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            // Either success is enough. If only the ongoing is destroyed and no equipment is, this
            // card is still destroyed; if neither is destroyed, it stays in play.
            if(DidDestroyCard(ongoingDestroyResults) == true || DidDestroyCard(equipmentDestroyResults) == true)
            {
                // Self-destruction comes last, so it never cuts off the equipment selection.
                coroutine = DestroyCard(Card);
                if (UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }

        }
    }
}
