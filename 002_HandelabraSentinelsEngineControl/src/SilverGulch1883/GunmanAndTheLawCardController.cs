using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


namespace Handelabra.Sentinels.Engine.Controller.SilverGulch1883
{
	/// <summary>
	/// Shared base for the town's gunmen. Each subclass fixes who it shoots, how hard, and whether
	/// only the lowest-HP matching targets are hit.
	/// </summary>
	public class GunmanAndTheLawCardController : CardController
	{
		
		/// <summary>
		/// A null numberOfTargets means every target matching targetCriteria is hit. A value means
		/// only that many of the lowest-HP matches are hit.
		/// </summary>
		public GunmanAndTheLawCardController(Card card, TurnTakerController turnTakerController, Func<Card, bool> targetCriteria, int amount, int? numberOfTargets) : base(card, turnTakerController)
		{
			TargetCriteria = targetCriteria;
			Amount = amount;
			NumberOfTargets = numberOfTargets;
			// Shows the live Cover count, because that count is how much damage to this card is
			// reduced.
			SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria((Card c) => c.IsCover, "cover", true, false, null, null), null, null);

		}


		public override IEnumerator Play()
		{
			yield return null;
		}

		public override void AddTriggers()
		{
			// Reduce damage dealt to this card by X, where X is the number of Cover cards in play.
			this.AddReduceDamageTrigger((DealDamageAction dealDamage) => dealDamage.Target == this.Card, (DealDamageAction dealDamage) => this.GetNumberOfCoverCardsInPlay(), (Card c) => c == base.Card);
			// At the end of this deck's turn, deal projectile damage to the matching targets.
			this.AddEndOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, this.DealDamageResponse, TriggerType.DealDamage, null);
		}

		// Deal Amount projectile damage to the matching targets, to the lowest HP ones if a number of targets is set.
		public IEnumerator DealDamageResponse(PhaseChangeAction phaseChange)
		{
			IEnumerator coroutine;
			// NumberOfTargets picks the branch. Leaving it null switches this gunman to hitting
			// all matches.
			if (this.NumberOfTargets != null)
			{
				coroutine = this.DealDamageToLowestHP(base.Card, 1, this.TargetCriteria, this.Amount, DamageType.Projectile, false, false, null, this.NumberOfTargets.Value, null, null);
			}
			else
			{
				coroutine = this.DealDamage(base.Card, this.TargetCriteria, this.Amount, DamageType.Projectile, false, false, null, null, null, false, null, null, false);
			}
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

		// X is the number of Cover cards in play.
		private int GetNumberOfCoverCardsInPlay()
		{
			// Only Cover cards in play with game text count, so Cover cards whose text is blanked
			// add nothing.
			return this.GameController.FindCardsWhere((Card c) => c.IsCover && c.IsInPlayAndHasGameText, true).Count();
		}

		public Func<Card, bool> TargetCriteria;

		public int Amount;

		public int? NumberOfTargets;
	}
}
