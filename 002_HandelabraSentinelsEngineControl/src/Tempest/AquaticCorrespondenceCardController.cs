/*
 * When played, the hero whose card this is draws 3 cards; the draw runs as a coroutine under Unity
 * or is exhausted at once otherwise, and the card adds no triggers of its own.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Tempest
{
	public class AquaticCorrespondenceCardController : CardController
	{
		public AquaticCorrespondenceCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
		}
		
		public override IEnumerator Play()
		{
            IEnumerator action = DrawCards(this.HeroTurnTakerController, 3, false, false, null, true);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(action);
            }
            else
            {
                GameController.ExhaustCoroutine(action);
            }
		}
	}
}
