/*
 * Villain card with two triggers. At the end of its owner's turn it deals 2 Projectile damage to
 * each hero target. Before any damage it deals resolves, that damage is raised by the number of
 * Mobile Defense Platform cards in play that have game text. The identifier constant links the
 * increase to the count the constructor shows players.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Linq;


namespace Handelabra.Sentinels.Engine.Controller.BaronBlade
{
	public class PoweredRemoteTurretCardController : CardController
	{
		/// <summary>
		/// Must match the identifier that the platform card carries, or the count stays at zero.
		/// </summary>
		private const string MobileDefensePlatformIdentifier = "MobileDefensePlatform";

		public PoweredRemoteTurretCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
            SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria((Card c) => c.Identifier == MobileDefensePlatformIdentifier, "Mobile Defense Platform", true, false, null, null));
        }

        /// <summary>
        /// The increase trigger matches any damage with this card as the source, not only the
        /// end-of-turn hit.
        /// </summary>
        public override void AddTriggers()
		{
            //At the end of your turn, this card deals 2 projectile damage to each hero target.
            AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, new Func<PhaseChangeAction, IEnumerator>(DealDamageResponse), TriggerType.DealDamage, null);
            //Damage dealt by this card is increased by 1 for each Mobile Defense Platform in play.
            AddTrigger((DealDamageAction dealDamage) => dealDamage.DamageSource.IsSameCard(Card), IncreaseDamageForEachMDPResponse, TriggerType.IncreaseDamage, TriggerTiming.Before);

        }

		public override IEnumerator Play()
		{
            yield return null;
		}

		private IEnumerator DealDamageResponse(PhaseChangeAction phaseChange)
		{
			IEnumerator coroutine = DealDamage(Card, (Card card) => card.IsTarget && card.IsHero, 2, DamageType.Projectile);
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

		private IEnumerator IncreaseDamageForEachMDPResponse(DealDamageAction dealDamage)
		{
			// The count is taken at resolution, so platforms entering or leaving play change later
			// hits; e.g. with 1 platform each hero target takes 3, and with none the increase of 0
			// leaves 2.
			int numMDPs = GetNumberOfMobileDefensePlatformsInPlay();
			IEnumerator coroutine = IncreaseDamage(dealDamage, numMDPs);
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

		private int GetNumberOfMobileDefensePlatformsInPlay()
		{
			// Counts cards with this identifier that are in play and have game text; a platform in
			// play without game text adds nothing.
			return GameController.FindCardsWhere((Card card) => card.Identifier == MobileDefensePlatformIdentifier && card.IsInPlayAndHasGameText, true).Count();
		}
	}
}
