/*
 * Runs a card that first destroys hero ongoing or equipment cards and then has the lowest-HP
 * villain target deal infernal damage. The decision maker destroys H - 1 hero ongoing or equipment
 * cards. After that, each hero who still has such a card in play has their character cards take H
 * - 2 damage. The two steps run in order, so destroyed cards no longer count when the damaged
 * heroes are chosen. Each step runs as a Unity coroutine or is exhausted at once, depending on
 * UseUnityCoroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;


namespace Handelabra.Sentinels.Engine.Controller.TheEnnead
{
    public class AncientMagicksCardController : CardController
    {
        public AncientMagicksCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // Shows in the card's special string the same villain target that Play later picks as
            // the damage source.
            SpecialStringMaker.ShowVillainTargetWithLowestHP(1, 1);
        }

        public override IEnumerator Play()
        {
            // The count is H - 1, so with H = 4 up to 3 matching hero cards are destroyed.
            IEnumerator selectionCoroutine = SelectAndDestroyCards(DecisionMaker, new LinqCardCriteria(c => c.IsHero && (c.IsOngoing || IsEquipment(c)), "hero ongoing or equipment"), H - 1);
            if (base.UseUnityCoroutines) {
                yield return GameController.StartCoroutine(selectionCoroutine);
            } else {
                GameController.ExhaustCoroutine(selectionCoroutine);
                yield return null;
            }

            // Heroes are read after the destruction step, and Distinct keeps a hero with several
            // matching cards from being listed twice.
            IEnumerable<HeroTurnTaker> classTurnTakersWithOngoingOrEquipment = FindCardsWhere(c => c.IsInPlayAndHasGameText && c.IsHero && c.Owner.IsHero && (c.IsOngoing || IsEquipment(c))).Select(c => c.Owner.ToHero()).Distinct();
            IEnumerable<Card> heroCharacterCards = classTurnTakersWithOngoingOrEquipment.SelectMany(h => h.CharacterCards);

            // The source is null, and the TargetInfo picks the villain with the lowest HP (1 of 1)
            // to deal the damage; with H = 4 the damage is 2.
            selectionCoroutine = DealDamage(
                null,
                c => heroCharacterCards.Contains(c),
                H - 2,
                DamageType.Infernal,
                false,
                false,
                null,
                null,
                null,
                false,
                null,
                new TargetInfo(HighestLowestHP.LowestHP, 1, 1, new LinqCardCriteria(c => c.IsVillain, "the villain target with the lowest HP"))
            );
            if (base.UseUnityCoroutines) {
                yield return GameController.StartCoroutine(selectionCoroutine);
            } else {
                GameController.ExhaustCoroutine(selectionCoroutine);
                yield return null;
            }
        }
    }
}
