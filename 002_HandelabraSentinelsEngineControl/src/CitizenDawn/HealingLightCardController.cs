/*
 * Shows a one-shot heal: the owner's character card gains 10 HP, and then every other Citizen card
 * is set to its maximum HP. Setting HP rather than adding to it means each citizen ends full
 * however hurt it was.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.CitizenDawn
{
    public class HealingLightCardController : CardController
    {
        public HealingLightCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {

        }

        public override IEnumerator Play()
        {
            IEnumerator healE = GainHP(CharacterCard, 10);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(healE);
            }
            else
            {
                GameController.ExhaustCoroutine(healE);
                yield return null;
            }
            // The card != CharacterCard test keeps the character out of this step; for example, a
            // Citizen at 2 of 6 HP goes to 6, while the character only received its +10.
            IEnumerator healAllE = SetHP(DecisionMaker, (Card card) => card.IsCitizen && card != CharacterCard, (Card card) => card.MaximumHitPoints.Value);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(healAllE);
            }
            else
            {
                GameController.ExhaustCoroutine(healAllE);
                yield return null;
            }
        }
    }
}
