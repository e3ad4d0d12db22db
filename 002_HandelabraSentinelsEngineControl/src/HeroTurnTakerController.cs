/*
 * Hero turn taker controller that exposes the hero's hand through the HeroTurnTaker model. Every
 * member forwards to HeroTurnTaker, which is just the base TurnTaker cast to that type.
 */
using System;
using Handelabra.Sentinels.Engine.Model; 

namespace Handelabra.Sentinels.Engine.Controller
{
    public class HeroTurnTakerController : TurnTakerController
    {
        public HeroTurnTakerController(TurnTaker turnTaker, GameController gameController)
            : base(turnTaker, gameController)
        {

        }

        public bool HasCardsInHand
        {
            get
            {
                return HeroTurnTaker.HasCardsInHand;
            }
        }

        public int NumberOfCardsInHand
        {
            get
            {
                return HeroTurnTaker.NumberOfCardsInHand;
            }
        }

        public HeroTurnTaker HeroTurnTaker
        {
            get
            {
                // Throws InvalidCastException if the wrapped TurnTaker is not a HeroTurnTaker; the
                // factory's fallback path builds this class only for a HeroTurnTaker.
                return (HeroTurnTaker)TurnTaker;
            }
        }

        /// <summary>
        /// Subclasses may override which character controller handles incapacitation; by default it
        /// is the base class's single character card controller.
        /// </summary>
        public virtual CharacterCardController IncapacitationCardController
        {
            get
            {
                return CharacterCardController;
            }
        }

        public void PutInHand(Card card)
        {
            HeroTurnTaker.PutInHand(card);
        }

        public bool HasCardsWhere(Func<Card, bool> cardCriteria)
        {
            return HeroTurnTaker.HasCardsWhere(cardCriteria);
        }
    }
}
