/*
 * Knyfe's character card: the power, and the three abilities offered when incapacitated. The power
 * and the third ability both let the player pick a deck whose owner is still active, reveal its
 * top card, and play or discard it, as Knyfe's turn taker. They differ only in the third flag
 * passed to the reveal call.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Knyfe
{
    public class KnyfeRogueAgentCharacterCardController : HeroCharacterCardController
    {
        public KnyfeRogueAgentCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator UsePower(int index = 0)
        {
            List<SelectLocationDecision> storedResults = new List<SelectLocationDecision>();
            // Only decks whose owner is not incapacitated or out of the game can be chosen. The
            // chosen deck comes back through storedResults.
            IEnumerator selectADeck = SelectADeck(DecisionMaker, SelectionType.RevealCards, l => l.IsDeck && !l.OwnerTurnTaker.IsIncapacitatedOrOutOfGame, storedResults);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(selectADeck);
            }
            else
            {
                GameController.ExhaustCoroutine(selectADeck);
            }

            Location deck = GetSelectedLocation(storedResults);
            // If no deck was chosen, for example because none qualified, the power ends without
            // revealing anything.
            if (deck != null)
            {
                IEnumerator revealCardViaTurnTaker = RevealCard_PlayItOrDiscardIt(deck, true, true, null, null, false, TurnTaker);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(revealCardViaTurnTaker);
                }
                else
                {
                    GameController.ExhaustCoroutine(revealCardViaTurnTaker);
                }
            }
            
        }

        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            // Any index other than 0, 1 or 2 matches no case and falls through to the final yield
            // break, so nothing happens.
            switch(index)
            {
                case 0:
                    {
                        // Lets a chosen hero use a power.
                        IEnumerator draw = SelectHeroToUsePower(DecisionMaker);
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
                        // The c => true filter allows any target to be chosen to regain 1 HP.
                        IEnumerator gain = GainHP(DecisionMaker, c => true, 1);
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(gain);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(gain);
                        }
                        break;
                    }

                case 2:
                    {
                        List<SelectLocationDecision> storedResults = new List<SelectLocationDecision>();
                        // Same deck choice as the power, limited to active owners.
                        IEnumerator selectADeck = SelectADeck(DecisionMaker, SelectionType.RevealCards, l => l.IsDeck && !l.OwnerTurnTaker.IsIncapacitatedOrOutOfGame, storedResults);
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(selectADeck);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(selectADeck);
                        }

                        Location deck = GetSelectedLocation(storedResults);
                        if (deck != null)
                        {
                            // Matches the power's reveal call, except the third argument is false
                            // instead of true.
                            IEnumerator revealCardViaTurnTaker = RevealCard_PlayItOrDiscardIt(deck, true, false, null, null, false, TurnTaker);
                            if (UseUnityCoroutines)
                            {
                                yield return GameController.StartCoroutine(revealCardViaTurnTaker);
                            }
                            else
                            {
                                GameController.ExhaustCoroutine(revealCardViaTurnTaker);
                            }
                        }

                        break;
                    }
            }

            yield break;
        }
    }
}
