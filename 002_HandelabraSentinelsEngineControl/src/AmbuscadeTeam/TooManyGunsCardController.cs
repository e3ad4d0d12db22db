/*
 * When the team's character card deals damage to a hero target, this card fires three more
 * 2-damage shots (projectile, energy, fire) at hero targets, once per turn. A per-turn card
 * property gates the trigger, and one shared list of damage actions keeps the shots on different
 * targets. Each shot's filter rejects any card already in that list, and each selection adds its
 * own action to the same list, so no hero is hit twice. For example, if the first hit lands on
 * hero A, the projectile shot must pick a hero other than A.
 */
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
	public class TooManyGunsCardController : CardController
	{
		public TooManyGunsCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}
		public override void AddTriggers()
		{
			// The first time each turn the character deals damage to a hero target, do this.
			this.AddTrigger( (DealDamageAction dd) => !HasBeenSetToTrueThisTurn(FirstTimeDamage) && dd.DidDealDamage && dd.Target.IsHero && dd.DamageSource.Card == CharacterCard, FireTooManyGunsResponse, TriggerType.DealDamage, TriggerTiming.After);
		}

		/// <summary>
		/// Property key read by the trigger condition and written by the response; being set to
		/// true this turn blocks any further firing until the next turn.
		/// </summary>
		private const string FirstTimeDamage = "FirstTimeDamage";
		private IEnumerator FireTooManyGunsResponse(DealDamageAction dd)
		{
			// Set this trigger to activate only once per turn
			this.SetCardPropertyToTrueIfRealAction(FirstTimeDamage);
			
			// Create and populate the list of dd for all of the different targets this card deals damage to
			List<DealDamageAction> targets = new List<DealDamageAction>();
			// The triggering action is seeded first, so its target is already excluded when the
			// first extra shot is chosen.
			targets.Insert(0, dd);

			// Second Damage
			IEnumerator secondDamage = this.SelectTargetAndDealDamage(this.CharacterCard, 2, DamageType.Projectile, false, false, new Func<Card, bool>((Card c) => !(from d in targets select d.Target).Contains(c) && c.IsHero), null, targets);
			// Creating the iterators does not run them, and each filter queries the list lazily,
			// so every filter sees the targets added by earlier shots.
			IEnumerator thirdDamage = this.SelectTargetAndDealDamage(this.CharacterCard, 2, DamageType.Energy, false, false, new Func<Card, bool>((Card c) => !(from d in targets select d.Target).Contains(c) && c.IsHero), null, targets);
			IEnumerator fourthDamage = this.SelectTargetAndDealDamage(this.CharacterCard, 2, DamageType.Fire, false, false, new Func<Card, bool>((Card c) => !(from d in targets select d.Target).Contains(c) && c.IsHero), null, targets);

			// The shots run one after another in this order, so each selection is made after the
			// previous shot has recorded its target.
			if (this.UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(secondDamage);
				yield return this.GameController.StartCoroutine(thirdDamage);
				yield return this.GameController.StartCoroutine(fourthDamage);
			}
			else
			{
				this.GameController.ExhaustCoroutine(secondDamage);
				this.GameController.ExhaustCoroutine(thirdDamage);
				this.GameController.ExhaustCoroutine(fourthDamage);
				yield return null;
			}
			yield break;
		}


	}
}
