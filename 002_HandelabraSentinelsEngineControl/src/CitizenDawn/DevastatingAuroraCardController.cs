/*
 * Shows a one-shot card that, when played, destroys cards in three passes: hero Ongoing cards,
 * then equipment, then environment cards. Each pass finishes before the next starts, so the later
 * filters see the board as the earlier passes left it.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.CitizenDawn
{
    public class DevastatingAuroraCardController : CardController
    {
        public DevastatingAuroraCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {

        }

        public override IEnumerator Play()
        {
            // The filter needs both IsHero and IsOngoing, so hero cards that are not Ongoing
            // survive this pass.
            IEnumerator destroyE = DestroyCards(DecisionMaker, (Card card) => card.IsHero && card.IsOngoing);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(destroyE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(destroyE);
                yield return null;
            }
            // IsEquipment comes from the base controller, and the lambda has no owner check, so
            // equipment of any owner matches.
            destroyE = DestroyCards(DecisionMaker, (Card c) => IsEquipment(c));
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(destroyE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(destroyE);
                yield return null;
            }
            // Environment cards go in the last pass, after all hero Ongoings and equipment.
            destroyE = DestroyCards(DecisionMaker, (Card card) => card.IsEnvironment);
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
    }
}
