/*
 * Holds the behaviour that plating cards share. Each subclass supplies a set of damage types.
 * While the card is in play, damage of those types dealt to its owner's character card is reduced
 * by 2. Playing a plating first returns the plating cards in play to their owners' hands.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.OmnitronX
{
	public abstract class PlatingCardController : CardController
	{
        /// <summary>
        /// The trigger reads this each time it checks, so a later change to the set changes which
        /// damage gets reduced.
        /// </summary>
        public IEnumerable<DamageType> DamageTypes { get; set; }

        public PlatingCardController(Card card, TurnTakerController turnTakerController, IEnumerable<DamageType> damageTypes) : base(card, turnTakerController)
        {
            DamageTypes = damageTypes;
        }

		public override IEnumerator Play()
		{
            IEnumerator coroutine;
            //Return all Platings to their owners' hands.
            coroutine = this.ReturnCardsInPlayToOwnersHand(new LinqCardCriteria((Card c) => c.IsPlating, "plating"), MoveCardDisplay.None);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
            }
            yield break;
        }

        /// <summary>
        /// The first lambda selects damage by type and the last limits the reduction to the
        /// character card; with AblativeCoating, a 5 melee hit on the character card becomes 3.
        /// </summary>
        public override void AddTriggers()
        {
            //Reduce damage of these types dealt to the character card by 2.
            base.AddReduceDamageTrigger((DealDamageAction dd) => DamageTypes.Contains(dd.DamageType), 2, null, (Card c) => c == base.CharacterCard);
        }
		
	}
}
