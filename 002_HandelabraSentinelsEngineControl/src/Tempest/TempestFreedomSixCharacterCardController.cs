/*
 * Drives an alternate character card. Its power lets the player destroy a non-character card owned
 * by this turn taker. It draws 3 cards only if a card was actually destroyed, and otherwise sends
 * a message. Its incapacitated abilities, chosen by index, have a hero use a power, have a hero
 * draw a card, or discard the top card of hero decks.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Tempest
{
    public class TempestFreedomSixCharacterCardController : HeroCharacterCardController
    {
        public TempestFreedomSixCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {

        }

        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            switch (index)
            {
                case 0:
                    // Same as index 0 of TempestCharacterCardController's incapacitated abilities.
                    IEnumerator powerE = SelectHeroToUsePower(HeroTurnTakerController);
                    if (UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(powerE);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(powerE);
                        yield return null;
                    }
                    break;

                case 1:
                    // The hero turn taker controller chooses which hero draws.
                    IEnumerator drawE = SelectHeroToDrawCard(HeroTurnTakerController);
                    if (UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(drawE);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(drawE);
                        yield return null;
                    }
                    break;

                case 2:
                    // Hero turn takers are matched by IsHero, and their deck is picked through the
                    // tt.Deck selector with 1 as the count.
                    IEnumerator discardE = DiscardTopCards(this.DecisionMaker, new LinqTurnTakerCriteria((TurnTaker tt) => tt.IsHero), (TurnTaker tt) => tt.Deck, 1, null, null, null, null, base.TurnTaker);
                    if (UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(discardE);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(discardE);
                        yield return null;
                    }
                    break;
            }
            // An index outside 0 to 2 matches no case and ends here with no effect.
            yield return null;
        }

        public override IEnumerator UsePower(int index = 0)
        {
            // Receives the destroy actions so DidDestroyCard can tell whether the selection
            // actually destroyed something.
            List<DestroyCardAction> storedResults = new List<DestroyCardAction>();
            // Character cards are excluded, and ownership must be this turn taker. The label shown
            // to the player includes the turn taker's name.
            IEnumerator destroyE = SelectAndDestroyCard(HeroTurnTakerController, new LinqCardCriteria((Card c) => !c.IsCharacter && c.Owner == TurnTaker, "owned by " + TurnTaker.Name, false, true), false, storedResults);
            if(UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(destroyE);
            }
            else
            {
                this.GameController.ExhaustCoroutine(destroyE);
                yield return null;
            }
            // A declined selection, or one that destroyed nothing, takes the message branch and
            // draws no cards.
            if(DidDestroyCard(storedResults))
            {
                IEnumerator drawE = DrawCards(this.HeroTurnTakerController, 3);
                if (UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(drawE);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(drawE);
                    yield return null;
                }
            }
            else
            {
                // Shown to players at high priority. The same text is then written to the debug
                // log.
                IEnumerator message = this.GameController.SendMessageAction("No card was destroyed, so no cards will be drawn.", Priority.High, base.GetCardSource());
                if (UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(message);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(message);
                    yield return null;
                }
                Log.Debug("No card was destroyed, so no cards will be drawn.");
            }
            yield return null;
        }
    }
}
