/*
 * Runs Wrathful Gaze's power, which destroys one chosen target that has 2 HP or less. It first
 * counts such targets in play. If there is at least one, a destroy selection opens; if there are
 * none, the player gets a message and the same text is written to the debug log.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Ra
{
    public class WrathfulGazeCardController : CardController
    {
        public WrathfulGazeCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator UsePower(int index = 0)
        {
            // The count needs the card to be in play, to be a target and to have HitPoints cast to
            // int of 2 or less. A target at 2 HP qualifies, and one at 3 does not.
            int? LowHPTargetCount = (from card in base.GameController.FindCardsWhere((Card card) => card.IsInPlay && card.IsTarget && (int)card.HitPoints <= 2, true)
                                     select card).Count();
            if (LowHPTargetCount > 0)
            {
                // The selection criteria repeat the HP limit, so only the low-HP targets counted
                // above can be picked.
                IEnumerator destroyE = base.SelectAndDestroyCard(base.HeroTurnTakerController, new LinqCardCriteria((Card c) => c.IsTarget && (int)c.HitPoints <= 2, "targets with 2 or fewer HP", false, false, null, null), false, null);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(destroyE);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(destroyE);
                    yield return null;
                }
            }
            else
            {
                // Replaces an empty selection with a message when no target meets the limit.
                IEnumerator message = base.GameController.SendMessageAction("There are no targets in play with 2 or fewer HP.", Priority.High, base.GetCardSource(null), null, false);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(message);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(message);
                    yield return null;
                }
                Log.Debug("There are no targets in play with 2 or fewer HP.");
            }
            yield break;
        }
    }
}
