/*
 * One-shot villain card. Each player first destroys one of their Ongoing or Equipment cards. The
 * villain character then deals every hero target Lightning damage equal to 3 plus the number of
 * hero Ongoing and Equipment cards still in play. The constructor's special string shows the
 * current count of those hero cards.
 */
using System;
using System.Collections;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.BaronBlade
{
	public class DeviousDisruptionCardController : CardController
	{
		public DeviousDisruptionCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
            SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria((Card c) => c.IsHero && (c.IsOngoing || IsEquipment(c)), "hero ongoing or equipment", true, false, null, null));
        }
        public override IEnumerator Play()
		{
            //Each player destroys an Ongoing or Equipment card.
            IEnumerator ongoingEquipmentCheck = EachPlayerDestroysTheirCards(new LinqTurnTakerCriteria((TurnTaker tt) => true, "players with equipment or ongoing cards in play"), new LinqCardCriteria((Card c) => IsEquipment(c) || c.IsOngoing, () => "equipment or ongoing", true), null, 0, 0);
            // Destruction must finish before the damage step, or destroyed cards would still be
            // counted in X.
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(ongoingEquipmentCheck);
            }
            else
            {
                GameController.ExhaustCoroutine(ongoingEquipmentCheck);
                yield return null;
            }

            //Baron Blade deals each hero target X Lightning damage, where X is 3 plus the number of hero Ongoing and Equipment cards in play.
            Func<Card, int?> damageAmountFunction = (Card card) => GameController.FindCardsWhere((Card c) => c.IsInPlay && c.IsHero && (IsEquipment(c) || c.IsOngoing), true).Count() + 3;
            // The amount is a function rather than a number, so the count is taken when damage is
            // dealt, after destruction; e.g. with 2 such cards left, each hero target takes 5. The
            // card argument is ignored, so every target gets the same X.
            var damage = DealDamage(CharacterCard, (Card c) => c.IsHero, damageAmountFunction, DamageType.Lightning);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(damage);
			}
			else
			{
				GameController.ExhaustCoroutine(damage);
				yield return null;
			}

			yield break;
		}
	}
}
