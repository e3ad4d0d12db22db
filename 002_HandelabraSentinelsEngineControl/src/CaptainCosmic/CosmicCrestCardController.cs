/*
 * Ongoing card that makes the hero character card and every construct immune to energy damage. Its
 * power has the hero select constructs that gain 2 HP, with 3 passed as the number of constructs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.CaptainCosmic
{
    public class CosmicCrestCardController : CardController
    {
        public CosmicCrestCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            base.SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria((Card c) => c.IsConstruct, "construct"));
        }

        public override void AddTriggers()
        {
            // Immunity needs both conditions: the target is the character card or a construct, and
            // the damage type is Energy. Damage of any other type still applies.
            AddImmuneToDamageTrigger((DealDamageAction dd) => (dd.Target == base.CharacterCard || dd.Target.IsConstruct) && dd.DamageType == DamageType.Energy);
        }

        public override IEnumerator UsePower(int index = 0)
        {
            // The last argument is true when 3 or fewer constructs are in play with game text. For
            // example, 2 constructs gives true and 4 gives false.
            IEnumerator coroutine = this.SelectAndGainHP(this.HeroTurnTakerController, 2, false, (Card c) => c.IsConstruct, 3, 0, (this.FindCardsWhere((Card c) => c.IsInPlayAndHasGameText && c.IsConstruct).Count() <= 3));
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
