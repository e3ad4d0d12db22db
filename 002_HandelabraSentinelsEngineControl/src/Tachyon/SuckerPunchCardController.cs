/*
 * Destroys one target with 2 or fewer HP, chosen by this card's hero, when the card is played.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.Tachyon
{
    public class SuckerPunchCardController : CardController
    {
        public SuckerPunchCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) { }
        /// <summary>
        /// The check uses &lt;= 2, so a target at 2 HP can be chosen but one at 3 cannot. The
        /// destroy coroutine is yielded or exhausted before Play returns.
        /// </summary>
        public override IEnumerator Play()
        {
            //“Destroy 1 target that has 2 or fewer HP.”
            IEnumerator destroyCard = SelectAndDestroyCard(HeroTurnTakerController, new LinqCardCriteria(c => c.IsTarget && c.HitPoints <= 2, "targets with 2 or fewer HP", false), false);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(destroyCard);
            }
            else
            {
                GameController.ExhaustCoroutine(destroyCard);
                yield return null;
            }
        }
    }
}
