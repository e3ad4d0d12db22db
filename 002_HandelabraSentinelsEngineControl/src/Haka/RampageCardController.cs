/*
 * One-shot card that has the character card deal 5 melee damage to each non-hero target and then 2
 * melee damage to each hero target. The non-hero pass finishes before the hero pass starts.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Haka
{
	public class RampageCardController : CardController
	{
		public RampageCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
		{
		}

        public override IEnumerator Play()
        {
            // {Haka} deals 5 melee damage to each non-hero target.
            IEnumerator destroyCoroutine = this.DealDamage(this.CharacterCard, (Card card) => !card.IsHero, 5, DamageType.Melee);
            if (base.UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(destroyCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(destroyCoroutine);
                yield return null;
            }

            //{Haka} deals 2 melee damage to each hero target.
            destroyCoroutine = this.DealDamage(this.CharacterCard, (Card card) => card.IsHero, 2, DamageType.Melee);
            if (base.UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(destroyCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(destroyCoroutine);
                yield return null;
            }
        }
	}
}
