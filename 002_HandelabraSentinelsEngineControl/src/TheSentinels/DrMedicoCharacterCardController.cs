/*
 * Character card power: one hero target of the player's choice regains 3 HP.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheSentinels
{
    public class DrMedicoCharacterCardController : SentinelHeroCharacterCardController
    {
        public DrMedicoCharacterCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {

        }

        /// <summary>
        /// Only hero cards pass the filter; the base class helper handles both the choice of target
        /// and the HP gain.
        /// </summary>
        public override IEnumerator UsePower(int index = 0)
        {
            // Dr Medico: One hero target regains 3HP.
            IEnumerator coroutine = SelectAndGainHP(DecisionMaker, 3, false, (c) => c.IsHero);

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
