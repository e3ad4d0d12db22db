using Handelabra.Sentinels.Engine.Controller;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.ProletariatTeam
{
	/// <summary>
	/// Team member with a fire attack on the highest-HP hero and an extra energy attack while Unity
	/// is in the game.
	/// </summary>
	public class TheRadioactivistCardController : CardController
	{
		public TheRadioactivistCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			//Show the Unity Variant status when unity is in play.
			SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 1);
			// This HP readout is only shown when the extra attack can actually happen.
			SpecialStringMaker.ShowHeroTargetWithLowestHP(1, 1).Condition = () => IsHeroActiveInThisGame("UnityCharacter");
		}

		public override void AddTriggers()
		{
			//At the end of this character's turn, this character deals the hero with the highest HP 1 Fire damage.
			//Unity Hero Variant: then this character also deals the hero with the lowest HP 1 Energy damage. (UNITY HERO)
			AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DealDamageToHighestAndLowestResponse, TriggerType.DealDamage);
		}

		private IEnumerator DealDamageToHighestAndLowestResponse(PhaseChangeAction phaseChange)
		{
			// Fire attack always comes first; the lowest-HP pick for the energy hit is made
			// afterwards, so it can land on a hero just lowered by the fire damage.
			var targetCoroutine = DealDamageToHighestHP(Card, 1, (Card c) => c.IsHero, 1, DamageType.Fire);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(targetCoroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(targetCoroutine);
				yield return null;
			}
			if (IsHeroActiveInThisGame("UnityCharacter"))
			{
				targetCoroutine = DealDamageToLowestHP(Card, 1, (Card c) => c.IsHero, 1, DamageType.Energy);
				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(targetCoroutine);
				}
				else
				{
					GameController.ExhaustCoroutine(targetCoroutine);
					yield return null;
				}
			}
		}
	}
}
