/*
 * Villain card that, while in play, reduces all damage dealt to the villain character card by 1.
 * Playing it has no other effect.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.BaronBlade
{
	public class LivingForceFieldCardController : CardController
	{
		public LivingForceFieldCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}


        public override void AddTriggers()
		{
            //Reduce damage dealt to Baron Blade by 1.
            AddReduceDamageTrigger((Card c) => c == CharacterCard, 1);
        }

		/// <summary>
		/// Play yields a single null and does nothing else.
		/// </summary>
		public override IEnumerator Play()
		{
            yield return null;
		}
	}
}
