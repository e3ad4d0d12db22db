/*
 * A song card whose perform ability lets the decision maker destroy one ongoing or environment
 * card. Accompany is not overridden, so it uses the base class default and takes no game action.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.TheArgentAdept
{
    public class SarabandeOfDestructionCardController : SongCardController
    {
        public SarabandeOfDestructionCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator ActivatePerform()
        {
            // No results are stored because nothing afterward depends on whether a card was
            // destroyed.
            IEnumerator coroutine = this.SelectAndDestroyCard(base.DecisionMaker, new LinqCardCriteria((Card c) => c.IsOngoing || c.IsEnvironment, "ongoing or environment", true, false, null, null), false, null);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            yield break;
        }
    }
}
