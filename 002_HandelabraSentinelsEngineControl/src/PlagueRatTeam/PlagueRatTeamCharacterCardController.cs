using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Emit;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;
using Handelabra.Sentinels.Engine;
namespace Handelabra.Sentinels.Engine.Controller.PlagueRatTeam
{
	public class PlagueRatTeamCharacterCardController : VillainTeamCharacterCardController
	{
		public PlagueRatTeamCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		/// <summary>
		/// Front side: toxic immunity, a damage boost when unhandled and end-of-turn damage.
		/// Flipped side only clears environment targets.
		/// </summary>
		public override void AddSideTriggers()
		{
			
			if (!Card.IsFlipped)
			{
				// This character is immune to toxic damage.
				AddSideTrigger(AddImmuneToDamageTrigger((DealDamageAction dd) => dd.Target == CharacterCard && dd.DamageType == DamageType.Toxic));

				// Damage dealt by this character while no Handler card is in play is increased by 2.
				AddSideTrigger(AddIncreaseDamageTrigger((DealDamageAction dd) => dd.DamageSource.IsSameCard(CharacterCard) && FindCardsWhere((Card c) => c.IsHandler && c.IsInPlayAndHasGameText).Count() == 0, 2));

				// At the end of this turn, this character deals damage.
				AddSideTrigger(AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DealDamageResponse, TriggerType.DealDamage));
				
				if (TurnTaker.IsAdvanced)
				{
					// Each time this character deals damage to a non-villain target, that damage is Irreducible.
					AddSideTrigger(AddMakeDamageIrreducibleTrigger((DealDamageAction dd) => dd.DamageSource.IsSameCard(CharacterCard) && !dd.Target.IsVillain));
				}
			}
			else
			{
				// At the start of this turn, destroy the environment target with the highest HP.
				AddSideTrigger(AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DestroyHighestTargetResponse, TriggerType.DestroyCard));
			}
		}

		/// <summary>
		/// First hits every target, itself included unless immune, then hits the 2 lowest-HP
		/// Handlers.
		/// </summary>
		private IEnumerator DealDamageResponse(PhaseChangeAction p)
		{
			// Toxic
			IEnumerator coroutine = this.DealDamage(CharacterCard, (Card c) => c.IsTarget, 1, DamageType.Toxic);
			if (this.UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(coroutine);
			}
			else
			{
				this.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
			// Melee
			coroutine = this.DealDamageToLowestHP(CharacterCard, 1, (Card c) => c.IsHandler, 2, DamageType.Melee, false, false, null, 2, null);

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

		private IEnumerator DestroyHighestTargetResponse(PhaseChangeAction p)
		{
			// If there is at least one environment target in play...
			if (FindCardsWhere((Card c) => c.IsEnvironment && c.IsTarget && c.IsInPlayAndHasGameText).Count() != 0)
			{
				// ... destroy the environment target with the highest HP.
				List<Card> storedResults = new List<Card>();
				IEnumerator coroutine = this.FindTargetWithHighestHitPoints(1, (Card c) => c.IsEnvironment, storedResults);
				if (this.UseUnityCoroutines)
				{
					yield return this.GameController.StartCoroutine(coroutine);
				}
				else
				{
					this.GameController.ExhaustCoroutine(coroutine);
					yield return null;
				}
				// Null check covers the case where the search yields no card.
				if (storedResults.FirstOrDefault() != null)
				{
					Card target = storedResults.FirstOrDefault();
					coroutine = this.DestroyCard(target);
					if (this.UseUnityCoroutines)
					{
						yield return this.GameController.StartCoroutine(coroutine);
					}
					else
					{
						this.GameController.ExhaustCoroutine(coroutine);
						yield return null;
					}
				}
			}

		}

	}
}
