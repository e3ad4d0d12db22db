/*
 * Controls Omnitron's deck and decides when heroes win. Destroying the plain Omnitron character
 * sends it out of the game instead of to the trash, and victory then waits until no device other
 * than the character is in play. The constructor sets drone max HP to H. AddTriggers picks the
 * trigger set from whether the character is in play. OmnitronDestroyedResponse either ends the
 * game or adds a trigger that checks for remaining devices after every action.
 * _destroyedMessageShown keeps that trigger and message from being added twice. StartGame only
 * acts for the cosmic character controller.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Omnitron
{
    public class OmnitronTurnTakerController : TurnTakerController
    {
        /// <summary>
        /// Set once the defeat message has been sent and the device-check trigger added. The
        /// destroy and move triggers share OmnitronDestroyedResponse, so this keeps a second firing
        /// from repeating them.
        /// </summary>
        private bool _destroyedMessageShown;

        public OmnitronTurnTakerController(TurnTaker turnTaker, GameController gameController)
            : base(turnTaker, gameController)
        {

            //set S84 HPs appropriately
            foreach (Card card in this.TurnTaker.Deck.Cards.Where(c => c.Identifier == "S84AutomatonDrone" && c.MaximumHitPoints != this.GameController.Game.H))
                card.SetMaximumHP(this.GameController.Game.H, !card.IsInPlayAndHasGameText);
        }

        public override void AddTriggers()
        {
            // Only the plain Omnitron character controller gets these game-over triggers; any
            // other character controller gets none here.
            if (this.CharacterCardController is OmnitronCharacterCardController)
            {
                if (CharacterCard.IsInPlayAndHasGameText)
                {
                    // Runs before destruction so OmnitronBeingDestroyed can redirect the card out
                    // of the game before it moves.
                    Trigger<DestroyCardAction> gameoverTrigger = new Trigger<DestroyCardAction>(this.GameController, (DestroyCardAction destroyCard) => destroyCard.CardToDestroy.Card == CharacterCard, OmnitronBeingDestroyed, new TriggerType[] { TriggerType.GameOver }, TriggerTiming.Before, this.CharacterCardController.GetCardSource());
                    GameController.AddTrigger<DestroyCardAction>(gameoverTrigger);

                    Trigger<DestroyCardAction> responseTrigger = new Trigger<DestroyCardAction>(this.GameController, (DestroyCardAction destroyCard) => destroyCard.CardToDestroy.Card == CharacterCard, OmnitronDestroyedResponse, new TriggerType[] { TriggerType.GameOver, TriggerType.Hidden }, TriggerTiming.After, this.CharacterCardController.GetCardSource());
                    this.GameController.AddTrigger<DestroyCardAction>(responseTrigger);

                    // A direct move of the character out of the game also counts as its defeat and
                    // gets the same response.
                    Trigger<MoveCardAction> responseTriggerMoveCard = new Trigger<MoveCardAction>(this.GameController, (MoveCardAction m) => m.CardToMove == CharacterCard && m.Destination.IsOutOfGame, OmnitronDestroyedResponse, new TriggerType[] { TriggerType.GameOver, TriggerType.Hidden }, TriggerTiming.After, this.CharacterCardController.GetCardSource());
                    this.GameController.AddTrigger<MoveCardAction>(responseTriggerMoveCard);
                }
                else
                {
                    // If the character is already out of play when triggers are added, only the
                    // device check is needed: the game ends after any action once no device
                    // remains.
                    Trigger<GameAction> gameoverTrigger = new Trigger<GameAction>(this.GameController, (GameAction da) => ShouldBeGameOver(da), OmnitronGameOver, new TriggerType[] { TriggerType.GameOver, TriggerType.Hidden }, TriggerTiming.After, this.CharacterCardController.GetCardSource());
                    this.GameController.AddTrigger<GameAction>(gameoverTrigger);
                }
            }
        }

        public override IEnumerator StartGame()
        {
            if (this.CharacterCardController is CosmicOmnitronCharacterCardController)
            {
                Log.Debug("Cosmic Omnitron starts the game by putting H - 2 component cards into play.");

                // Example: with H = 5, three component cards are put into play.
                IEnumerator coroutine = this.PutCardsIntoPlay_ShuffleDeck(new LinqCardCriteria((Card c) => c.IsComponent), this.H - 2);
                if (UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
            yield return null;
        }

        private IEnumerator OmnitronGameOver(GameAction action)
        {
            string victory = "Omnitron and all of its creations are no longer functional.\nHeroes have saved the day!";
            // Ends the game as an alternate victory for the heroes with the text above.
            IEnumerator gameOverE = this.GameController.GameOver(EndingResult.AlternateVictory, victory, false, null, null);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(gameOverE);
            }
            else
            {
                this.GameController.ExhaustCoroutine(gameOverE);
                yield return null;
            }
            yield break;
        }

        private bool ShouldBeGameOver(GameAction ga)
        {
            // Omnitron's own character is excluded by identifier, so it alone never holds off
            // victory; the action argument is not used.
            return !this.GameController.GetAllCards(true).Any((Card card) => card.IsInPlayAndHasGameText && card.IsDevice && card.Definition.Identifier != "OmnitronCharacter");
        }

        private IEnumerator OmnitronBeingDestroyed(DestroyCardAction destroyCard)
        {
            // Stops the move to trash and sends the card out of the game, which the after-destroy
            // response treats as Omnitron's defeat.
            destroyCard.PreventMoveToTrash = true;
            destroyCard.SetPostDestroyDestination(this.TurnTaker.OutOfGame, false, null, false, false, false, null);
            yield return null;
        }

        private IEnumerator OmnitronDestroyedResponse(GameAction action)
        {
            if (!this._destroyedMessageShown)
            {
                if (ShouldBeGameOver(action))
                {
                    // Null is passed because OmnitronGameOver ignores its action.
                    IEnumerator tryGameOver = OmnitronGameOver(null);
                    if (UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(tryGameOver);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(tryGameOver);
                        yield return null;
                    }
                }
                // Checked after the game-over attempt; the game is still running here only when
                // devices remain in play.
                if (!this.GameController.IsGameOver)
                {
                    //devices are still in play so the game isn't over
                    IEnumerator e = this.GameController.SendMessageAction("Omnitron has been defeated, however the heroes cannot win until there are no devices in play.", Priority.Critical, null, null, false);
                    if (UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(e);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(e);
                        yield return null;
                    }
                    // Evaluated after every game action, so the game ends as soon as the last
                    // remaining device leaves play.
                    Trigger<GameAction> gameoverTriggerStragglers = new Trigger<GameAction>(this.GameController, (GameAction da) => ShouldBeGameOver(da), OmnitronGameOver, new TriggerType[] { TriggerType.Hidden }, TriggerTiming.After, this.CharacterCardController.GetCardSource());
                    this.GameController.AddTrigger<GameAction>(gameoverTriggerStragglers);
                    this._destroyedMessageShown = true;
                }
            }
            yield return null;
        }

        protected override IEnumerable<SpecialString> SpecialStrings
        {
            get
            {
                List<SpecialString> ss = new List<SpecialString>();
                // This note shows only while the character is out of play, which is when victory
                // waits on devices.
                if (!CharacterCard.IsInPlayAndHasGameText)
                {
                    ss.Add(new SpecialString(() => "Heroes cannot win until there are no devices in play.", new CardSource(CharacterCardController), () => true));
                }
                return ss;
            }
        }
    }
}
