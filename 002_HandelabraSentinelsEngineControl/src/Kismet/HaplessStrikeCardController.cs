using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.Kismet
{
	/// <summary>
	/// One-shot card whose only effect is a single damage instance, dealt by the hero target with
	/// the highest HP to the hero target with the lowest HP.
	/// </summary>
	public class HaplessStrikeCardController : CardController
	{
		public HaplessStrikeCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
            //Show the LowestHP targets and HighestHP targets that will be dealt damage
            SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 1);
            SpecialStringMaker.ShowHeroTargetWithLowestHP(1, 1);
		}

		public override IEnumerator Play()
		{
			//1 Target with the highest HP deals 1 target with the lowest HP 2 Energy damage.
            IEnumerator coroutine = this.DealDamageToLowestHP(null, 1, (Card c) => c.IsHero, 2, DamageType.Energy, false, false, null, 1, new TargetInfo(HighestLowestHP.HighestHP, 1, 1, new LinqCardCriteria((Card c) => c.IsHero, "The hero target with the highest HP")));
            // Every coroutine follows this pattern: under Unity it is yielded to the engine,
            // otherwise it is run to completion at once before continuing.
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
			yield break;
		}
	}
}
