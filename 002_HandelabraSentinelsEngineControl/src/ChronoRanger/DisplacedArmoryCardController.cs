/*
 * A one-shot that searches this hero's cards for one equipment card. It shows how many equipment
 * cards are in the deck and trash combined.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.ChronoRanger
{
    public class DisplacedArmoryCardController : ChronoRangerOneShotCardController
    {
        public DisplacedArmoryCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // A lambda supplies the locations, so the deck and trash are read again each time the
            // count is shown.
            SpecialStringMaker.ShowNumberOfCardsAtLocations(() => new Location[] { TurnTaker.Deck, TurnTaker.Trash }, new LinqCardCriteria(c => IsEquipment(c), "equipment", true));
        }

        public override IEnumerator ChronoRangerOneShotPlay()
        {
            // The two flags and the two 1s are positional engine arguments. The bounty search
            // cards pass different flag values to the same method, so check its signature before
            // changing them.
            IEnumerator coroutine = SearchForCards(this.HeroTurnTakerController, true, true, 1, 1, new LinqCardCriteria(c => IsEquipment(c), "equipment", true));
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
        }
    }
}
