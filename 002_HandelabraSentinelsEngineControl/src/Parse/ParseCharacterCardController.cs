/*
 * Parse's character card: a power that makes the card itself deal 2 projectile damage to a chosen
 * target, plus three incapacitated abilities. Those abilities let a hero draw, shuffle a chosen
 * active hero's trash into their deck, or reveal the top card of a chosen active villain's deck
 * and return it. Each ability waits for its selection to finish and acts only if something was
 * chosen.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.Parse
{
    public class ParseCharacterCardController : HeroCharacterCardController
    {
        public ParseCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            // Indexes other than 0 to 2 do nothing and reach the final yield break.
            switch(index)
            {
                case 0:
                    {
                        IEnumerator draw = SelectHeroToDrawCard(DecisionMaker);
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(draw);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(draw);
                        }
                        break;
                    }

                case 1:
                    {
                        List<SelectTurnTakerDecision> storedResults = new List<SelectTurnTakerDecision>();
                        // Only heroes that are not incapacitated or out of the game can be chosen.
                        // The choice comes back in storedResults.
                        IEnumerator selectTurnTaker = SelectTurnTaker(HeroTurnTakerController, SelectionType.ShuffleTrashIntoDeck, storedResults, false, false, tt => tt.IsHero && !tt.ToHero().IsIncapacitatedOrOutOfGame);
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(selectTurnTaker);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(selectTurnTaker);
                        }

                        // Without a selection, for example when none qualified, no trash is
                        // shuffled.
                        if (DidSelectTurnTaker(storedResults))
                        {
                            TurnTaker selectedTurnTaker = storedResults.First().SelectedTurnTaker;
                            IEnumerator shuffleTrashIntoDeck = ShuffleTrashIntoDeck(selectedTurnTaker);

                            if (UseUnityCoroutines)
                            {
                                yield return GameController.StartCoroutine(shuffleTrashIntoDeck);
                            }
                            else
                            {
                                GameController.ExhaustCoroutine(shuffleTrashIntoDeck);
                            }
                        }

                        break;
                    }

                case 2:
                    {
                        List<TurnTakerController> villainTTCResult = new List<TurnTakerController>();
                        // The choice of an active villain is made by DecisionMaker, while the
                        // second ability uses HeroTurnTakerController.
                        IEnumerator findVillain = FindVillainTurnTakerController(DecisionMaker, SelectionType.RevealCardsFromDeck, villainTTCResult, tt => !tt.IsIncapacitatedOrOutOfGame);
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(findVillain);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(findVillain);
                        }

                        // The first controller found is used. Null means no villain was chosen,
                        // and the ability ends.
                        TurnTakerController villain = villainTTCResult.FirstOrDefault();
                        if (villain != null)
                        {
                            // One card moves from the villain deck into the villain's Revealed
                            // location, where the cleanup step picks it up.
                            IEnumerator revealCards = RevealCards(villain.TurnTaker.Deck, 1, null);
                            if (UseUnityCoroutines)
                            {
                                yield return GameController.StartCoroutine(revealCards);
                            }
                            else
                            {
                                GameController.ExhaustCoroutine(revealCards);
                            }

                            // Moves everything in the villain's Revealed location back into that
                            // villain's deck. Without this step, the revealed card would stay out
                            // of the deck.
                            IEnumerator cleanupCards = CleanupCardsAtLocations(new List<Location>{villain.TurnTaker.Revealed}, villain.TurnTaker.Deck, false, true, false, false, false, true);
                            if (UseUnityCoroutines)
                            {
                                yield return GameController.StartCoroutine(cleanupCards);
                            }
                            else
                            {
                                GameController.ExhaustCoroutine(cleanupCards);
                            }
                        }

                        break;
                    }
            }

            yield break;
        }

        public override IEnumerator UsePower(int index = 0)
        {
            // Card is Parse's own character card here, so Parse is the damage source.
            IEnumerator selectTargetAndDealDamage = SelectTargetAndDealDamage(Card, 2, DamageType.Projectile);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(selectTargetAndDealDamage);
            }
            else
            {
                GameController.ExhaustCoroutine(selectTargetAndDealDamage);
            }

            yield break;
        }
    }
}
