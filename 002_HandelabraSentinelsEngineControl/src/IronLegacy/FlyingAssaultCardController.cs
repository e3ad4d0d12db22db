/*
 * When played, the villain character card deals H - 1 projectile damage to the hero target with
 * the highest HP, and then DecisionMaker destroys 2 equipment cards. The constructor's special
 * string shows the same highest-HP hero target that the damage hits.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.IronLegacy
{
    public class FlyingAssaultCardController : Handelabra.Sentinels.Engine.Controller.CardController
    {
        public FlyingAssaultCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            base.SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 1);
        }

        public override IEnumerator Play()
        {
            // With H = 4, the damage is 3 projectile.
            var dealDamage = this.DealDamageToHighestHP(this.CharacterCard, 1, (Card c) => c.IsHero, this.H - 1, DamageType.Projectile, false, false, null, 1);
            var destroyEquipment = this.SelectAndDestroyCards(this.DecisionMaker, new LinqCardCriteria((Card c) => this.IsEquipment(c), "equipment", true, false, null, null), new int?(2), false,  null, null ,  null);
            if (base.UseUnityCoroutines)
            {
                // The damage resolves fully before the destruction choice starts, so equipment is
                // chosen after the damage outcome is known.
                yield return base.GameController.StartCoroutine(dealDamage);
                yield return base.GameController.StartCoroutine(destroyEquipment);
            }
            else
            {
                base.GameController.ExhaustCoroutine(dealDamage);
                base.GameController.ExhaustCoroutine(destroyEquipment);
                yield return null;
            }
            yield break;
        }
    }
}
