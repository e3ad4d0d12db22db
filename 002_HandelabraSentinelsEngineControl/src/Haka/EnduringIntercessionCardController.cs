/*
 * Redirects to the character card any damage that an environment card would deal to another hero
 * target, for as long as the trigger is active. Its power destroys the card itself, which ends the
 * redirection.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Haka
{
	public class EnduringIntercessionCardController : CardController
	{
		public EnduringIntercessionCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
		{
		}

        public override void AddTriggers()
        {
            //Whenever a hero other than Haka would be dealt damage by an environment card, redirect that damage to Haka.
            this.AddRedirectDamageTrigger((DealDamageAction dealDamage) => dealDamage.Target.IsHero && dealDamage.Target != this.CharacterCard && dealDamage.DamageSource.IsEnvironmentCard, (() => this.CharacterCard));
        }

        public override IEnumerator UsePower(int index = 0)
        {
            //Destroy this card.
            IEnumerator destroyCoroutine = this.DestroyCard(this.Card, false);
            // In Unity mode the coroutine is handed to the engine's scheduler; otherwise it runs
            // to completion at once and a single null is yielded.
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
