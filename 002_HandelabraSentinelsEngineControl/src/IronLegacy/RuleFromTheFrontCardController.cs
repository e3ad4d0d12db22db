/*
 * When played, the villain character card deals H - 1 melee damage to each non-villain target.
 * Then every hero player who is not incapacitated or out of the game picks one penalty: discard 2
 * cards, or destroy 1 of their own non-character cards. Each option carries its own availability
 * test, and the damage resolves before any player chooses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.IronLegacy
{
    public class RuleFromTheFrontCardController : Handelabra.Sentinels.Engine.Controller.CardController
    {
        public RuleFromTheFrontCardController(Card card, TurnTakerController turnTakerController)
                    : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            var damage = this.DealDamage(this.CharacterCard, (Card c) => !c.IsVillain, this.H - 1, DamageType.Melee);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(damage);
            }
            else
            {
                base.GameController.ExhaustCoroutine(damage);
                yield return null;
            }
            // Builds the two options for each player. The boolean argument of each Function is its
            // availability: at least 2 cards in hand for discarding, and at least 1 of their
            // non-character cards in play for destroying. For example, a player with 1 card in
            // hand and one ongoing in play has only the destroy option.
            Func<HeroTurnTakerController, IEnumerable<Function>> getChoices = delegate(HeroTurnTakerController httc)
            {
                return new Function[]
                {
                    new Function(httc, "Discard 2 cards", SelectionType.DiscardCard, () => this.SelectAndDiscardCards(httc, new int?(2)), (httc.HeroTurnTaker.Hand.Cards.Count() >= 2), httc.Name + " does not have at least 1 destroyable card in play, and therefore must discard 2 cards."),
                    new Function(httc, "Destroy 1 card", SelectionType.DestroyCard, () => this.SelectAndDestroyCards(httc, new LinqCardCriteria((Card c) => c.Owner == httc.TurnTaker && !c.IsCharacter, "owned by " + httc.Name, false, true), new int?(1), false, null, null, null), (this.FindCardsWhere((Card c) => c.IsInPlay && !c.IsCharacter && c.Owner == httc.HeroTurnTaker, false).Count() >= 1), httc.Name + " does not have at least 2 cards in hand, and therefore must destroy 1 of their cards.")
                };
            };
            Func<HeroTurnTakerController, bool> wherePlayerChooses = (HeroTurnTakerController httc) => !httc.IsIncapacitatedOrOutOfGame;
            // This lambda builds the message shown for a player when neither option is available.
            var selectFunctions = this.EachPlayerSelectsFunction(wherePlayerChooses, getChoices, null, null, (HeroTurnTakerController httc) => httc.Name + " does not have any cards that they can discard nor destroy.", true);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(selectFunctions);
            }
            else
            {
                base.GameController.ExhaustCoroutine(selectFunctions);
                yield return null;
            }
            yield break;

        }
    }
}
