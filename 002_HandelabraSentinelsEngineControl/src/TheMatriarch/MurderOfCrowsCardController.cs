/*
 * While in play, deals 1 projectile damage to hero targets at the start of its owner's turn, with
 * this card as the source. The damage carries a highest-HP rule, and the special string shows the
 * matching target.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
 
namespace Handelabra.Sentinels.Engine.Controller.TheMatriarch
{
    public class MurderOfCrowsCardController : CardController
    {
        public MurderOfCrowsCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowHeroTargetWithHighestHP();
        }

        public override void AddTriggers()
        {
            // Fires only on its owner's turn start and hands off to the response below.
            AddStartOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, DamageExceptHighest, TriggerType.DealDamage);
        }

        private IEnumerator DamageExceptHighest(PhaseChangeAction phase)
        {
            // The TargetInfo applies a highest-HP rule covering one hero target on top of the
            // all-heroes criteria; the special string displays that same target.
            IEnumerator coroutine = DealDamage(Card, (Card card) => card.IsHero, 1, DamageType.Projectile, false, false, null, null, null, false, new TargetInfo(HighestLowestHP.HighestHP, 1, 1, new LinqCardCriteria((Card card) => card.IsHero, "the hero target with the highest HP", true, false, null, null)));
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
            }
            yield break;
        }
    }
}
