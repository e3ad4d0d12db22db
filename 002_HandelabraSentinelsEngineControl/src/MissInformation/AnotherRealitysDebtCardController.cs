/*
 * Makes each hero player who is neither incapacitated nor out of the game pay one of two costs
 * when this card is played: discard their whole hand, or destroy every non-character card they
 * own. EachPlayerSelectsFunction offers the choice, using the criteria to pick the players and the
 * option builder to list each player's two options.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.MissInformation
{
    public class AnotherRealitysDebtCardController : CardController
    {
        public AnotherRealitysDebtCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {

        }

        public override IEnumerator Play()
        {
            // Builds a new two-entry option list for each player, so both lambdas capture that
            // player's controller and act only on that player's cards.
            Func<HeroTurnTakerController, IEnumerable<Function>> optionsToSelect = delegate(HeroTurnTakerController httc)
            {
                Function[] options = new Function[2];
                Function discardHandOption = new Function(httc, "Discard all your cards", SelectionType.DiscardHand, () => DiscardHand(httc));
                options[0] = discardHandOption;
                // Cards are matched by owner with character cards excluded, so this option removes
                // the hero's other cards while the hero character stays in play.
                Function destroyCardsOption = new Function(httc, "Destroy all your cards", SelectionType.DestroyCard, () => DestroyCards(httc, (Card c) => c.Owner == httc.TurnTaker && !c.IsCharacter));
                options[1] = destroyCardsOption;
                return options;
            };
            // Incapacitated or out-of-game players get no choice and lose nothing.
            Func<HeroTurnTakerController, bool> criteria = (HeroTurnTakerController h) => !h.IsIncapacitatedOrOutOfGame;
            IEnumerator coroutine = EachPlayerSelectsFunction(criteria, optionsToSelect, null, null, null, true);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
            }
        }
    }
}
