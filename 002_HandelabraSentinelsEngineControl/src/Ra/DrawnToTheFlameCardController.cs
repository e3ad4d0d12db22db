/*
 * Hits non-hero targets with fire damage equal to the number of villain ongoing cards in play. The
 * constructor registers an on-card display of a count of the same kind. The private helper
 * supplies the count to the damage call through a function.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Ra
{
    public class DrawnToTheFlameCardController : CardController
    {
        public DrawnToTheFlameCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            Func<string> suffix = () => base.IsVillain(TurnTaker) ? "hero ongoing" : "villain ongoing";
            SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria(c => IsVillain(c) && c.IsOngoing, suffix, useCardsSuffix: true));
        }

        public override IEnumerator UsePower(int index = 0)
        {
            // The lambda ignores its target and asks for the count whenever an amount is needed.
            // For example, with three villain ongoings in play each non-hero target takes 3, and
            // with none it takes 0.
            Func<Card, int?> amount = ((Card target) => GetNumberOfVillainOngoingCardsInPlay());
            IEnumerator damageE = base.DealDamage(base.CharacterCard, (Card card) => !card.IsHero, amount, DamageType.Fire);

            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(damageE);
            }
            else
            {
                GameController.ExhaustCoroutine(damageE);
                yield return null;
            }

            yield break;
        }

        private int GetNumberOfVillainOngoingCardsInPlay()
        {
            // FindCardsWhere is given no location limit, so the IsInPlay test is what keeps cards
            // in decks or trash out of the count.
            return GameController.FindCardsWhere(c => IsVillain(c) && c.IsOngoing && c.IsInPlay).Count();
        }

    }
}
