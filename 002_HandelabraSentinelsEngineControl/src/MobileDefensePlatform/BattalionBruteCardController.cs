/*
 * At the end of its owner's turn, this card deals 1 melee damage and then 1 lightning damage to
 * the hero target with the highest HP. Both planned damage actions are built first and passed to
 * the highest-HP search. The same list then drives the damage step, limited to the target the
 * search found.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.MobileDefensePlatform
{
	public class BattalionBruteCardController : CardController
	{
		#region Constructors	
		public BattalionBruteCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
			// Shows which hero target currently has the highest HP.
			this.SpecialStringMaker.ShowHeroTargetWithHighestHP();
		}
		#endregion		

		#region Public Methods	
        public override void AddTriggers()
        {
            this.AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, new Func<PhaseChangeAction, IEnumerator>(this.DealHighestTargetMultipleDamageResponse), TriggerType.DealDamage, null);
        }

		#endregion Public Methods	
		#region Private Methods	
        private IEnumerator DealHighestTargetMultipleDamageResponse(PhaseChangeAction action)
        {
            // The target is left null because it is not known until the search below.
            List<DealDamageAction> DamageInfo = new List<DealDamageAction>();
            DamageInfo.Add(new DealDamageAction(base.GetCardSource(null), new DamageSource(base.GameController, base.Card), null, 1, DamageType.Melee));
            DamageInfo.Add(new DealDamageAction(base.GetCardSource(null), new DamageSource(base.GameController, base.Card), null, 1, DamageType.Lightning));
            List<Card> storedResults = new List<Card>();
            // Finds one hero target with the highest HP and stores it in storedResults. DamageInfo
            // is passed along so the search has the damage that will follow.
            IEnumerator coroutine = base.FindTargetWithHighestHitPoints(1, (Card c) => c.IsHero, storedResults, DamageInfo, false, null);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            // Deals each instance in DamageInfo in list order, melee then lightning, to cards
            // found in storedResults. If the search stored nothing, no card matches the predicate.
            coroutine = base.DealMultipleInstancesOfDamage(DamageInfo, (Card c) => storedResults.Contains(c));
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            yield break;
        }
		#endregion Private Methods	

		#region RCCs


		#endregion
	}
}
