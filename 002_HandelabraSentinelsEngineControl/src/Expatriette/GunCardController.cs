/*
 * Abstract base for gun cards. It stores a per-gun ammo limit, lists the ammo cards next to the
 * gun in its special string, and refuses another ammo card when the number already beside it
 * equals the limit. Cards that are not ammo are always accepted.
 */
using System;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Expatriette
{
    public abstract class GunCardController : CardController
    {
        public int MaximumNumberOfAmmoCards { get; private set; }
        public GunCardController(Card card, TurnTakerController turnTakerController, int maxAmmo)
            : base(card, turnTakerController)
        {
            this.MaximumNumberOfAmmoCards = maxAmmo;
            this.SpecialStringMaker.ShowListOfCardsNextToCard(this.Card, new LinqCardCriteria((Card c) => c.IsAmmo, "ammo"));
        }

        /// <summary>
        /// Example: with a limit of 1, an ammo card is refused when one ammo card is already next
        /// to the gun and accepted when there are none.
        /// </summary>
        public override bool CanOtherCardGoNextToThisCard(Card card)
        {
            if(card.IsAmmo && this.GetNumberOfAmmoCardsNextToThisCard() == this.MaximumNumberOfAmmoCards)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Counts only cards in this card's next-to location whose IsAmmo is true.
        /// </summary>
        private int GetNumberOfAmmoCardsNextToThisCard()
        {
            return this.Card.NextToLocation.Cards.Where((Card c) => c.IsAmmo).Count();
        }
    }
}
