/*
 * Defines the incapacitated abilities and the power of a hero character card. Each ability index
 * maps to one case: a hero gains 1 HP, a hero draws, or an environment trash card returns to its
 * deck. The power lets the player pick a deck and reveal its top two cards. One goes on top and
 * one on the bottom, then whatever is left in the owner's revealed area is swept back into that
 * deck. Every engine step is awaited, through Unity or inline, before the next.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.TheVisionary
{
	public class DarkVisionaryCharacterCardController : HeroCharacterCardController
	{
		public DarkVisionaryCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            switch (index)
            {
                // One hero gains 1 HP.
                case 0:
                    {
                        // The criteria limit the choice to hero cards, so villain and environment
                        // cards can't be picked to gain HP.
                        IEnumerator selectHeroE = base.SelectAndGainHP(HeroTurnTakerController, 1, false, (Card card) => card.IsHero);

                        if (UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(selectHeroE);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(selectHeroE);
                            yield return null;
                        }

                        break;
                    }

                // One player draws a card.
                case 1:
                    {
                        IEnumerator drawCardE = base.SelectHeroToDrawCard(HeroTurnTakerController, false, true);

                        if (UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(drawCardE);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(drawCardE);
                            yield return null;
                        }

                        break;
                    }

                // If the Environment Trash is not empty, move one card from there to the top of the Environment Deck.
                case 2:
                    {
                        TurnTaker tt = GameController.FindEnvironmentTurnTakerController().TurnTaker;

                        // With an empty trash no selection is offered and the ability simply ends.
                        // With, say, 4 cards in the trash, the player may pick any one of them,
                        // since the criteria accept every card.
                        if (tt.Trash.Cards.Count() > 0)
                        {
                            MoveCardDestination[] moveCardDestinations = new MoveCardDestination[] {
                                new MoveCardDestination(tt.Deck)
                            };

                            IEnumerator select = base.SelectCardFromLocationAndMoveIt(HeroTurnTakerController, tt.Trash, new LinqCardCriteria((Card c) => true, (Func<string>)null, useCardsSuffix: true), moveCardDestinations);

                            if (UseUnityCoroutines)
                            {
                                yield return base.GameController.StartCoroutine(select);
                            }
                            else
                            {
                                base.GameController.ExhaustCoroutine(select);
                                yield return null;
                            }
                        }
                        
                        break;
                    }
            }
            // Every path through the switch reaches this line, including an index with no case, so
            // the coroutine yields once more before ending.
            yield return null;
        }

		public override IEnumerator UsePower(int index = 0)
		{
            // SelectADeck writes the player's choice into this list, and DidSelectDeck checks it
            // before any deck is used.
            var storedResults = new List<SelectLocationDecision>();
            // The location criteria accept every location offered, so the choice is not narrowed
            // to any one kind of deck.
            IEnumerator e = this.SelectADeck(DecisionMaker, SelectionType.RevealCardsFromDeck, 
                (Location l) => true, storedResults, false);

            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(e);
            }
            else
            {
                GameController.ExhaustCoroutine(e);
                yield return null;
            }

            if(DidSelectDeck(storedResults))
            {
                // Only the first stored decision is read. The chosen deck also fixes whose
                // Revealed location is cleaned up below.
                Location deck = storedResults.First().SelectedLocation.Location;

                e = base.RevealTwoCardsFromTopOfDeck_PutOnTopAndOnBottom(HeroTurnTakerController, deck);

                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(e);
                }
                else
                {
                    GameController.ExhaustCoroutine(e);
                    yield return null;
                }

                var locationsToCleanup = new List<Location>();
                locationsToCleanup.Add(deck.OwnerTurnTaker.Revealed);

                // Runs after the top/bottom placement and returns to the chosen deck any card
                // still sitting in the owner's Revealed location, so nothing is left stranded
                // there.
                e = base.CleanupCardsAtLocations(locationsToCleanup, deck);

                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(e);
                }
                else
                {
                    GameController.ExhaustCoroutine(e);
                    yield return null;
                }
            }
		}
	}
}
