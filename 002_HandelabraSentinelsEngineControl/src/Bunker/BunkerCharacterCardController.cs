/*
 * Runs a hero character card. Its power makes the hero draw one card with no option to decline.
 * Its three incapacitated abilities, chosen by index 0 to 2, let a hero play a card, reduce the
 * next damage one hero takes, or return a card from any hero's trash to that trash owner's hand.
 * Each step builds an engine coroutine and either hands it to Unity or exhausts it synchronously,
 * depending on UseUnityCoroutines. Indexes outside 0 to 2 match no case and do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
namespace Handelabra.Sentinels.Engine.Controller.Bunker
{
    public class BunkerCharacterCardController : HeroCharacterCardController
    {
        public BunkerCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            switch (index)
            {
                case 0:
                    {
                        // This hero's controller makes the choice of which hero plays a card.
                        IEnumerator playCardE = SelectHeroToPlayCard(HeroTurnTakerController, false, true, false, null, null, null, false, true);
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(playCardE);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(playCardE);
                            yield return null;
                        }
                        break;
                    }
                case 1:
                    {
                        // This hero's controller picks the hero whose next damage taken is
                        // reduced.
                        IEnumerator e = SelectHeroAndReduceNextDamageTaken(HeroTurnTakerController, 2, 1);
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(e);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(e);
                            yield return null;
                        }
                        break;
                    }
                case 2:
                    {
                        List<SelectCardDecision> storedResults = new List<SelectCardDecision>();
                        // A card qualifies only if it is in a trash and that location belongs to a
                        // hero, so villain and environment trashes are excluded.
                        IEnumerator select = SelectCard(HeroTurnTakerController, SelectionType.MoveCardToHandFromTrash, new LinqCardCriteria((Card c) => c.IsInTrash && c.Location.IsHero, "in any hero's trash", false, true), storedResults);
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(select);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(select);
                            yield return null;
                        }
                        // Continues only if a selection completed with a card. An empty trash or a
                        // skipped choice leaves nothing to move.
                        if (storedResults.Any((SelectCardDecision d) => d.Completed && d.SelectedCard != null))
                        {
                            // The card goes back to the hand of the hero who owns the trash it
                            // came from, which need not be this hero.
                            Card card = storedResults.FirstOrDefault().SelectedCard;
                            Location hand = card.Location.OwnerTurnTaker.ToHero().Hand;
                            // The select variable is reused to hold the move coroutine.
                            select = MoveCard(card, hand);
                            if (UseUnityCoroutines)
                            {
                                yield return GameController.StartCoroutine(select);
                            }
                            else
                            {
                                GameController.ExhaustCoroutine(select);
                                yield return null;
                            }
                        }
                        break;
                    }
            }
        }

        public override IEnumerator UsePower(int index = 0)
        {
            // optional: false means the player cannot decline the draw.
            IEnumerator drawCardE = DrawCard(optional: false);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(drawCardE);
            }
            else
            {
                GameController.ExhaustCoroutine(drawCardE);
                yield return null;
            }
        }
    }
}
