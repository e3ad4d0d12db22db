/*
 * Villain card that, at the end of its owner's turn, deals melee damage to the one hero target
 * with the highest HP, equal to this card's own current HP. Playing it does nothing else. The
 * constructor's special string shows that highest-HP hero target ahead of time.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.BaronBlade
{
	public class BladeBattalionCardController : CardController
	{
		public BladeBattalionCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 1);
        }

        public override void AddTriggers()
		{
			//At the end of your turn, this card deals the hero target with the highest HP X melee damage, where X is this card's current HP.
			base.AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction pca) => DealDamageResponse(pca), TriggerType.DealDamage);
		}

		/// <summary>
		/// Entering play has no effect of its own; all the work is in the end-of-turn trigger.
		/// </summary>
		public override IEnumerator Play()
		{
            yield return null;
		}

		protected IEnumerator DealDamageResponse(PhaseChangeAction phaseChange)
		{
            // HitPoints is read when the trigger resolves, so damage already taken lowers X; e.g.
            // a Battalion reduced to 3 HP deals 3 melee.
            int damageAmount = Card.HitPoints.Value;
            IEnumerator coroutine = DealDamageToHighestHP(Card, 1, (Card c) => c.IsHero, damageAmount, DamageType.Melee, false, false, null, 1);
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
