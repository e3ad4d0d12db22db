/*
 * One-shot card in two steps. It first lets this hero activate one of their "accompany" abilities.
 * It then offers a single choice between drawing a card and playing a card from hand. The
 * constructor adds a list of cards in play that have an activatable accompany ability.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.TheArgentAdept
{
    public class SilverShadowCardController : CardController
    {
        public SilverShadowCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // The literal "accompany" here must match the one used in Play, or the display and the
            // selection would disagree.
            SpecialStringMaker.ShowListOfCardsInPlay(new LinqCardCriteria(c => c.GetNumberOfActivatableAbilities("accompany") > 0, "activatable"));
        }

        public override IEnumerator Play()
        {
            // Select one of your "accompany" abilities to activate
            IEnumerator selectCoroutine = SelectAndActivateAbility(this.HeroTurnTakerController, "accompany", null, null, false);
            //Draw a card. Play a card
            List<Function> functions = new List<Function>();
            // The functions hold lambdas, so only the option the player picks actually builds and
            // runs its coroutine.
            functions.Add(new Function(HeroTurnTakerController, "Draw a card.", SelectionType.DrawCard, () => DrawCard(HeroTurnTaker)));
            functions.Add(new Function(HeroTurnTakerController, "Play a card.", SelectionType.PlayCard, () => SelectAndPlayCardFromHand(HeroTurnTakerController, true)));
            IEnumerator drawCoroutine = SelectAndPerformFunction(this.HeroTurnTakerController, functions, true);

            // The ability activation finishes before the draw-or-play choice is offered, so a card
            // drawn or played cannot affect which ability was chosen.
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(selectCoroutine);
                yield return this.GameController.StartCoroutine(drawCoroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(selectCoroutine);
                this.GameController.ExhaustCoroutine(drawCoroutine);
                yield return null;
            }
        }
    }
}
