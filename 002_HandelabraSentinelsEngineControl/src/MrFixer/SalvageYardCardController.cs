/*
 * When played, moves equipment cards from hero trashes back to their owners' hands. It then puts
 * one Overdrive from this player's trash into play, or reports that none is there. The status text
 * shows the equipment counts in the trashes of heroes still in the game and the Overdrive count in
 * this player's trash.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.MrFixer
{
    public class SalvageYardCardController : CardController
    {
        public SalvageYardCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // Trashes of heroes that are incapacitated or out of the game are left out of this
            // count.
            SpecialStringMaker.ShowNumberOfCardsAtLocations(() => from httc in GameController.FindHeroTurnTakerControllers()
                                                                  where !httc.IsIncapacitatedOrOutOfGame
                                                                  select httc.TurnTaker.Trash, new LinqCardCriteria((Card c) => IsEquipment(c), "equipment", true, false));
            SpecialStringMaker.ShowNumberOfCardsAtLocation(TurnTaker.Trash, new LinqCardCriteria((Card c) => c.Identifier == "Overdrive", "Overdrive", true, false));
        }

        public override IEnumerator Play()
        {
            // A card qualifies only if it is equipment, a hero card owned by a hero, and in a
            // trash. Each moved card goes to the hand of its own owner, not to the hand of the
            // player who played Salvage Yard.
            IEnumerator e = MoveCards(HeroTurnTakerController, new LinqCardCriteria((Card c) => IsEquipment(c) && c.IsHero && c.IsInTrash && c.Owner.IsHero, "equipment cards in any hero's trash", false, false), (Card c) => c.Owner.ToHero().Hand);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(e);
            }
            else
            {
                GameController.ExhaustCoroutine(e);
            }

            // Cards are matched by identifier, and only the first match is played, even if the
            // trash holds several copies.
            Card card = TurnTaker.Trash.Cards.Where((Card c) => c.Identifier == "Overdrive").FirstOrDefault();
            if (card != null)
            {
                e =  PlayCard(card, true);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(e);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(e);
                }
            }
            else
            {
                // The message is the only result when no Overdrive is in the trash; the equipment
                // step above has already run.
                e = SendMessage($"There are no copies of Overdrive in {TurnTaker.Name}'s trash to put into play.", Priority.High, null, false);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(e);
                }
                else
                {
                    GameController.ExhaustCoroutine(e);
                }
            }
        }
    }
}
