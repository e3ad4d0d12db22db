/*
 * An ongoing card whose damage increases scale with the number of bounty cards in play. Damage
 * dealt by the character card and damage dealt to it both grow by that number, and the card's
 * power destroys this card.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.ChronoRanger
{
    public class HunterAndHuntedCardController : CardController
    {
        public HunterAndHuntedCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria(c => c.IsBounty, "bounty", true));
        }

        public override void AddTriggers()
        {
            // Recomputed for each damage action, counting in-play bounty cards with game text.
            // Example: two bounty cards turn a 2-damage hit into 4, and with none the increase is
            // 0.
            Func<DealDamageAction, int> valueFunction = (DealDamageAction card) => GameController.FindCardsWhere(c => c.IsInPlayAndHasGameText && c.IsBounty, true).Count();
            AddIncreaseDamageTrigger((DealDamageAction dd) => dd.DamageSource.IsSameCard(this.CharacterCard), valueFunction);
            // This is a separate trigger, so damage the character deals to itself matches both
            // triggers and is increased twice.
            AddIncreaseDamageTrigger((DealDamageAction dd) => dd.Target == this.CharacterCard, valueFunction);
        }

        public override IEnumerator UsePower(int index = 0)
        {
            IEnumerator coroutine = DestroyCard(this.Card);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            yield break;
        }
    }
}
