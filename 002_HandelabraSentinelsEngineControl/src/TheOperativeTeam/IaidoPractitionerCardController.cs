/*
 * Gives a card a once-per-turn follow-up strike. After the team's character card deals damage that
 * leaves its target incapacitated, destroyed or at 0 HP or less, the character deals 5 melee
 * damage to the hero target with the highest HP. A card property set on first use blocks any
 * further strike in the same turn.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheOperativeTeam
{
	public class IaidoPractitionerCardController : CardController
	{
		//===============================================================================================================
		// Constants
		//===============================================================================================================
		#region Constants
		private const string FirstDamageToZeroThisTurn = "FirstDamageToZeroThisTurn";
		#endregion Constants

		//===============================================================================================================
		// Methods
		//===============================================================================================================
		#region Methods
		public IaidoPractitionerCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{

		}

		/// <summary>
		/// Fires after damage and only while the turn flag is unset. Any of the three outcomes
		/// counts, so a hit of 4 on a 3 HP target still counts at -1 HP even if that target is not
		/// destroyed.
		/// </summary>
		public override void AddTriggers()
		{
			// When he "destroys" (reduces to 0HP) an enemy: 1 target 5 Melee: highest HP
			this.AddTrigger<DealDamageAction>((DealDamageAction dd) => !this.HasBeenSetToTrueThisTurn(FirstDamageToZeroThisTurn)
			&& dd.DamageSource.Card == this.CharacterCard
			&& dd.DidDealDamage
			&& (dd.Target.IsIncapacitatedOrOutOfGame || dd.DidDestroyTarget || dd.Target.HitPoints <= 0), this.TargetToZeroResponse, TriggerType.DealDamage, TriggerTiming.After);
		}

		// When he "destroys" (reduces to 0HP) an enemy: 1 target 5 Melee: highest HP
		private IEnumerator TargetToZeroResponse(DealDamageAction dd)
		{
			// Set before the strike is dealt, so a kill made by this strike cannot start a second
			// strike in the same turn.
			SetCardPropertyToTrueIfRealAction(FirstDamageToZeroThisTurn);
			IEnumerator coroutine = DealDamageToHighestHP(this.CharacterCard, 1, (Card c) => c.IsHero, 5, DamageType.Melee);
			if(UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
		}
		#endregion Methods
	}
}
