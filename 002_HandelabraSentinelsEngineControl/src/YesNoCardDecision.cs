/*
 * A yes/no decision about one specific card, always created with unanimity turned off. It can
 * report whether its source card affects the cards in a damage redirection it asks about.
 */
using System;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class YesNoCardDecision : YesNoDecision
    {
        public YesNoCardDecision(GameController gameController, HeroTurnTakerController hero, SelectionType type,
            Card card, GameAction action = null, IEnumerable<Card> associatedCards = null, CardSource cardSource = null)
            : base(gameController, hero, type, false, action, associatedCards, cardSource)
        {
            Card = card;
        }

        public Card Card { get; private set; }

        public override string ToString()
        {
            return String.Format("[YesNoCardDecision: DecisionMaker={0}, Card={1}, SelectionType={2}]", HeroTurnTakerController, Card.Title, SelectionType);
        }

        /// <summary>
        /// Answers only for redirect-damage decisions that have a card source and a
        /// DealDamageAction. It returns true when first accepts the source card and second accepts
        /// either the damage source's card or the damage target, and false otherwise. Every other
        /// decision returns null.
        /// </summary>
        public override bool? DoesFirstCardAffectSecondCard(Func<Card, bool> first, Func<Card, bool> second)
        {
            if (CardSource != null && SelectionType == SelectionType.RedirectDamage && GameAction != null && GameAction is DealDamageAction)
            {
                DealDamageAction dda = GameAction as DealDamageAction;
                if (first(CardSource.Card) && ((dda.DamageSource.IsCard && second(dda.DamageSource.Card)) || second(dda.Target)))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return null;
        }
    }
}
