/*
 * Lets the character card's power be used twice. On this player's own turn it adds a status effect
 * for this turn. On any other turn it counts this turn's uses of the power and offers to use it
 * right away for the uses that remain, up to two in total.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.MrFixer
{
    public class OverdriveCardController : CardController
    {
        public OverdriveCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            // The status effect route is taken only when this player is the active turn taker.
            if (GameController.ActiveTurnTaker == TurnTaker)
            {
                // Sets the power use count to 2, limited to the character card's power. It expires
                // at the end of this turn or if the character card is destroyed.
                AllowSetNumberOfPowerUseStatusEffect status = new AllowSetNumberOfPowerUseStatusEffect(2);
                status.UsePowerCriteria.IsSpecificCard = CharacterCard;
                status.UsePowerCriteria.CardSource = CharacterCard;
                status.UntilThisTurnIsOver(GameController.Game);
                status.CardDestroyedExpiryCriteria.Card = CharacterCard;
                status.NumberOfUses = 1;
                IEnumerator coroutine = AddStatusEffect(status);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                }
            }
            else
            {
                // The journal counts every use of the character card's power this turn, whatever
                // caused it.
                int timesUsed = Journal.UsePowerEntriesThisTurn().Where((UsePowerJournalEntry e) => e.CardWithPower == CharacterCard).Count();
                // 0 uses: the player is asked "use twice" and the loop runs 2 times. 1 use: the
                // player is asked "use again" and the loop runs once. 2 or more uses: only a
                // message is shown.
                if (timesUsed < 2)
                {
                    List<YesNoCardDecision> storedResults = new List<YesNoCardDecision>();
                    SelectionType selectionType = SelectionType.UsePowerTwice;
                    if (timesUsed == 1)
                    {
                        selectionType = SelectionType.UsePowerAgain;
                    }
                    IEnumerator coroutine = MakeYesNoCardDecision(HeroTurnTakerController, selectionType, CharacterCard, null, storedResults);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(coroutine);
                    }
                    if (DidPlayerAnswerYes(storedResults))
                    {
                        for (int i = 0; i < 2 - timesUsed; i++)
                        {
                            // Uses the power at index 0 of the character card.
                            coroutine = UsePowerOnOtherCard(CharacterCard, 0);
                            if (UseUnityCoroutines)
                            {
                                yield return GameController.StartCoroutine(coroutine);
                            }
                            else
                            {
                                GameController.ExhaustCoroutine(coroutine);
                            }
                        }
                    }
                }
                else
                {
                    // The message names the first body line of the character card's definition.
                    IEnumerator coroutine = SendMessage($"{TurnTaker.Name} has already used {CharacterCard.Definition.Body.First()} twice this turn.", Priority.High, null, true);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(coroutine);
                    }
                }
            }
        }
    }
}
