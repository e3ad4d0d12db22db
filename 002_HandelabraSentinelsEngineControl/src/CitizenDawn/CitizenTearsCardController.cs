/*
 * At the end of its owner's turn, each player discards one card, then further effects run
 * depending on which sibling Citizen cards are in play. With Citizen Sweat in play, every player
 * discards a second card. With Citizen Blood in play, each hero character card takes melee damage
 * equal to the discards from its owner's locations logged this turn. The Sweat step runs first, so
 * its extra discards raise the Blood damage.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.CitizenDawn
{
    public class CitizenTearsCardController : CardController
    {
        private string CITIZEN_BLOOD_IDENTIFIER = "CitizenBlood";
        private string CITIZEN_SWEAT_IDENTIFIER = "CitizenSweat";





        // Use this for initialization
        public CitizenTearsCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {

            //At the end of turn, each player discards 1 card.
            AddEndOfTurnTrigger((TurnTaker tt) => (tt == this.TurnTaker), DiscardCardsResponse, TriggerType.DiscardCard);
        }

        /// <summary>
        /// At the end of the turn, each player discards 1 card.
        /// </summary>
        /// <param name="phaseChange"></param>
        /// <returns></returns>
        private IEnumerator DiscardCardsResponse(PhaseChangeAction phaseChange)
        {
            //each player discards 1 card.
            IEnumerator discardE = EachPlayerDiscardsCards(1, 1, null);
            // Under Unity the coroutine is yielded to the engine; otherwise ExhaustCoroutine
            // finishes it before the checks below run.
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(discardE);
            }
            else
            {
                GameController.ExhaustCoroutine(discardE);
            }

            //If {CitizenSweat} is in play, each player then discards one more card.
            if(GameController.IsCardInPlayAndNotUnderCard(CITIZEN_SWEAT_IDENTIFIER))
            {
                string text = "Citizen Sweat is in play. Citizen Tears forces all players to discard 1 more card.";
                Log.Debug(text);
                IEnumerator message = GameController.SendMessageAction(text, Priority.Medium, GetCardSource());
                // discardE is rebuilt because the first enumerator has already been consumed;
                // reusing it would run nothing.
                discardE = EachPlayerDiscardsCards(1, 1, null);
                if (UseUnityCoroutines)
                {
                    // The message is shown before the extra discards start.
                    yield return GameController.StartCoroutine(message);
                    yield return GameController.StartCoroutine(discardE);
                }
                else
                {
                    GameController.ExhaustCoroutine(message);
                    GameController.ExhaustCoroutine(discardE);
                }
            }

            //If {CitizenBlood} is in play, {Citizen} deals each hero target melee damage equal to the number of cards discarded by each player this turn.
            if (GameController.IsCardInPlayAndNotUnderCard(CITIZEN_BLOOD_IDENTIFIER))
            {
                string text = "Citizen Blood is in play. Citizen Tears deals each hero melee damage equal to the number of cards discarded by that player this turn.";
                Log.Debug(text);
                IEnumerator message = GameController.SendMessageAction(text, Priority.High, GetCardSource());

                // Evaluated per target: null for a null card, otherwise the number of this turn's
                // discard journal entries whose source location belongs to the target's owner.
                // Example: a player who discarded 2 cards here and 1 earlier in the turn has their
                // character take 3.
                Func<Card, int?> amount = card => card == null ? (int?)null : GameController.Game.Journal.DiscardCardEntriesThisTurn().Where(e => e.FromLocation.OwnerTurnTaker == card.Owner).Count();
                // Only hero character cards are hit, not other hero targets.
                IEnumerator dealDamageE = DealDamage(Card, (card) => card.IsHeroCharacterCard, amount, DamageType.Melee, false);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(message);
                    yield return GameController.StartCoroutine(dealDamageE);
                }
                else
                {
                    GameController.ExhaustCoroutine(message);
                    GameController.ExhaustCoroutine(dealDamageE);
                }
            }
        }
    }
}
