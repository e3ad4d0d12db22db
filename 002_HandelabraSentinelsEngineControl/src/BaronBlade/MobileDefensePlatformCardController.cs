/*
 * Villain card that makes the villain character card immune to damage while its trigger is active.
 * Playing it adds nothing more. The Baron Blade turn taker controller can put it into play at game
 * start.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.BaronBlade
{
	public class MobileDefensePlatformCardController : CardController
	{
		public MobileDefensePlatformCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }
		
        public override void AddTriggers()
		{
            //Baron Blade is immune to damage.
            this.AddImmuneToDamageTrigger((DealDamageAction dealDamage) => dealDamage.Target == CharacterCard);
		}

		public override IEnumerator Play()
		{
            yield return null;
		}

	}
}
