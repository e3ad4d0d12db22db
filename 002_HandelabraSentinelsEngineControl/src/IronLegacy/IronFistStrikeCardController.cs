/*
 * When played, the villain character card deals H + 1 melee damage to the hero target with the
 * highest HP, and then DecisionMaker destroys 2 hero ongoing cards. The damage coroutine finishes
 * before the destruction coroutine starts.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.IronLegacy
{
    public class IronFistStrikeCardController : Handelabra.Sentinels.Engine.Controller.CardController
    {
        public IronFistStrikeCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            base.SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 1);
        }

        public override IEnumerator Play()
        {
            // With H = 3, this is 4 melee damage. The constructor's special string shows the same
            // highest-HP hero target.
            var dealDamage = this.DealDamageToHighestHP(this.CharacterCard, 1, (Card c) => c.IsHero, this.H + 1, DamageType.Melee, false, false, null, 1);
            // Only cards that are both hero and ongoing qualify; the text "hero ongoing" labels
            // the choice.
            var destroyHeroOngoing = this.SelectAndDestroyCards(this.DecisionMaker, new LinqCardCriteria((Card c) => c.IsHero && c.IsOngoing, "hero ongoing", true, false, null, null), new int?(2), false, null, null,  null);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(dealDamage);
                yield return base.GameController.StartCoroutine(destroyHeroOngoing);
            }
            else
            {
                base.GameController.ExhaustCoroutine(dealDamage);
                base.GameController.ExhaustCoroutine(destroyHeroOngoing);
                yield return null;
            }
            yield break;
        }
    }
}
