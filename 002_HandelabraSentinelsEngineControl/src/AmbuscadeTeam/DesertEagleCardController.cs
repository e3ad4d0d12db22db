using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Emit;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;
using Handelabra.Sentinels.Engine;
namespace Handelabra.Sentinels.Engine.Controller.AmbuscadeTeam
{
	/// <summary>
	/// Card controller for Desert Eagle: hurts itself on play, heals and fires at heroes at its own
	/// turn end.
	/// </summary>
	public class DesertEagleCardController : CardController
	{
		public DesertEagleCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			// Show the hero target with the highest HP.
			this.SpecialStringMaker.ShowHeroTargetWithHighestHP();

			// Show this character's hitpoints
			this.SpecialStringMaker.ShowHitPoints(c => c.Equals(Card));			
		}
		public override IEnumerator Play()
		{
			// On play this character deals itself 3 psychic damage, so it enters play 3 HP below
			// its printed value.
			IEnumerator coroutine = base.DealDamageToSelf((Card c) => c == this.Card, 3, DamageType.Psychic);
			if (this.UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(coroutine);
			}
			else
			{
				this.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
			yield break;
		}

		public override void AddTriggers()
		{
			// At the end of this turn taker's turn, this character regains HP and deals damage to a hero target.
			this.AddEndOfTurnTrigger(tt => tt == TurnTaker, this.RegainHPAndDamageHeroResponse, new TriggerType[] { TriggerType.GainHP, TriggerType.DealDamage});

			// While Haka is active, this character is immune to damage from villain sources.
			this.AddImmuneToDamageTrigger((DealDamageAction dd) => this.IsHeroActiveInThisGame("HakaCharacter") && dd.DamageSource.IsVillain && dd.Target == this.Card);
		}

		/// <summary>
		/// Healing runs before the damage so the 1 HP gained counts toward the damage amount.
		/// </summary>
		private IEnumerator RegainHPAndDamageHeroResponse(PhaseChangeAction phaseChange)
		{
			//Regain 1HP
			IEnumerator coroutine = base.GainHP(this.Card, 1);
			if (this.UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(coroutine);
			}
			else
			{
				this.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
			//Projectile damage equal to this character's HP to the Hero target with the highest HP.
			coroutine = base.DealDamageToHighestHP(this.Card, 1, (Card c) => c.IsHero, this.Card.HitPoints.Value, DamageType.Projectile, false, false);
			if (this.UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(coroutine);
			}
			else
			{
				this.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
			yield break;
		}

	}
}
