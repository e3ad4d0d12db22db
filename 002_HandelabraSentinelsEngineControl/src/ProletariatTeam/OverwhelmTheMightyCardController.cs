/*
 * When played, every Proletariat card deals 1 Melee damage to the hero target with the highest HP.
 * All of this runs through a single multi-source damage helper.
 */
using Handelabra.Sentinels.Engine.Controller;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.ProletariatTeam
{
	public class OverwhelmTheMightyCardController : CardController
	{
		public OverwhelmTheMightyCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			// Shows the hero target that currently has the highest HP, which is the target this
			// card's damage aims at.
			SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 1);
		}

		public override IEnumerator Play()
		{
			IEnumerator coroutine = MultipleDamageSourcesDealDamageToOneTarget(new LinqCardCriteria((Card c) => c.IsProletariat, "Proletariats", false), TargetType.HighestHP, 1, new LinqCardCriteria((Card c) => c.IsHero, "hero targets", false), 1, DamageType.Melee, true);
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
