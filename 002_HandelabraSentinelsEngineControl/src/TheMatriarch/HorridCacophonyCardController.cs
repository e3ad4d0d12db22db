/*
 * When played, has its decision maker destroy up to H hero ongoing cards if any are in play.
 * Otherwise it posts a low-priority message that there is nothing to destroy. Either way, the
 * villain character then deals H minus 2 sonic damage to each non-villain target.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
 
namespace Handelabra.Sentinels.Engine.Controller.TheMatriarch
{
    public class HorridCacophonyCardController : CardController
    {
        public HorridCacophonyCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            // Only tests that at least one hero ongoing card is in play, so the destroy step never
            // starts with nothing to choose.
            if (GameController.FindCardsWhere((Card card) => card.IsInPlay && card.IsOngoing && card.IsHero, true).Count() > 0)
            {
                IEnumerator destroyE;
                // The count passed is Game.H, e.g. 4 cards to destroy when H is 4.
                destroyE = SelectAndDestroyCards(this.DecisionMaker, new LinqCardCriteria((Card c) => c.IsOngoing && c.IsHero, "hero ongoing", true, false, null, null), new int?(this.GameController.Game.H), false, default(int?), null, null, null);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(destroyE);
                }
                else
                {
                    GameController.ExhaustCoroutine(destroyE);
                }
            }
            else
            {
                // Shown to players through the engine and also written to the debug log just
                // below.
                IEnumerator message = GameController.SendMessageAction("There are no Hero Ongoing cards in play for The Matriarch to destroy.", Priority.Low, GetCardSource(), null, false);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(message);
                }
                else
                {
                    GameController.ExhaustCoroutine(message);
                }
                Log.Debug("There are no Hero Ongoing cards in play for The Matriarch to destroy.");
            }
            // Runs after the destroy-or-message branch in both cases. With H of 4 each non-villain
            // target takes 2; with H of 3, 1; with H of 2, 0.
            IEnumerator dealDamageE = DealDamage(CharacterCard, (Card card) => !card.IsVillain, H - 2, DamageType.Sonic);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(dealDamageE);
            }
            else
            {
                GameController.ExhaustCoroutine(dealDamageE);
            }
            yield break;
        }
    }
}
