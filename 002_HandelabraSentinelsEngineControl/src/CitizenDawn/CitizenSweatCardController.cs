/*
 * At the end of its own turn taker's turn, has the decision maker pick and destroy one hero
 * ongoing card, then adds extra effects depending on which sibling Citizen cards are in play.
 * firstDestroy records that first selection, and both follow-up branches read it, so the selection
 * must finish before either branch runs. With Citizen Tears in play, the owner of the destroyed
 * card loses their other in-play ongoing cards. With Citizen Blood in play, that owner's character
 * takes 1 melee damage for each destruction the journal credits to this card this turn.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.CitizenDawn
{
    public class CitizenSweatCardController : CardController
    {
        /// <summary>
        /// Passed to IsCardInPlayAndNotUnderCard to test whether the sibling cards are in play.
        /// </summary>
        private string CITIZEN_BLOOD_IDENTIFIER = "CitizenBlood";
        private string CITIZEN_TEARS_IDENTIFIER = "CitizenTears";

        // Use this for initialization
        public CitizenSweatCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {

        }

        /// <summary>
        /// Fires only at the end of the turn of the turn taker that owns this card.
        /// </summary>
        public override void AddTriggers()
        {

            //At the end of turn, destroy an ongoing hero card.
            AddEndOfTurnTrigger((TurnTaker tt) => (tt == this.TurnTaker), DestroyOngoingCardResponse, TriggerType.DestroyCard);

        }

        /// <summary>
        /// At the end of the turn, destroy a hero ongoing card.
        /// </summary>
        /// <param name="phaseChange"></param>
        /// <returns></returns>
        private IEnumerator DestroyOngoingCardResponse(PhaseChangeAction phaseChange)
        {
            // Filled by SelectAndDestroyCard; DidDestroyCard and First() read it later to learn
            // whether a card was destroyed and which one.
            List<DestroyCardAction> firstDestroy = new List<DestroyCardAction>();

            //destroy a hero ongoing
            IEnumerator destroyE = this.SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria((Card c) => c.IsHero && c.IsOngoing, "hero ongoing", true), false, firstDestroy);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(destroyE);
            }
            else
            {
                GameController.ExhaustCoroutine(destroyE);
            }

            // Tears is checked only after the first destruction has finished.
            bool citizenTearsIsInPlay = GameController.IsCardInPlayAndNotUnderCard(CITIZEN_TEARS_IDENTIFIER);
            List<DestroyCardAction> destroyed = new List<DestroyCardAction>();
            // If DidDestroyCard reports no successful destruction, the branch is skipped, which
            // also keeps First() from running on an empty list.
            if(citizenTearsIsInPlay && DidDestroyCard(firstDestroy))
            {
                // The victim is the owner of the card just destroyed, not necessarily the decision
                // maker.
                TurnTaker tt = firstDestroy.First().CardToDestroy.Card.Owner;
                string text = string.Format("Citizen Tears is in play. Citizen Sweat destroys all other ongoing cards controlled by {0}", tt.Name);
                // The message coroutine is only built here; the branch below runs it before the
                // destruction.
                IEnumerator message = GameController.SendMessageAction(text, Priority.High, GetCardSource());
                Log.Debug(text);

                // Matches every in-play ongoing card owned by tt; the first card is already gone,
                // which is what makes these the other ones.
                IEnumerator destroyOthersE = DestroyCards(DecisionMaker, (Card card) => card.IsInPlay && card.IsOngoing && card.Owner == tt, false, storedResults: destroyed);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(message);
                    yield return GameController.StartCoroutine(destroyOthersE);
                }
                else
                {
                    GameController.ExhaustCoroutine(message);
                    GameController.ExhaustCoroutine(destroyOthersE);
                }
            }

            // Needs both an entry in firstDestroy and, below, a successful destruction, so a
            // failed selection deals no damage.
            if (GameController.IsCardInPlayAndNotUnderCard(CITIZEN_BLOOD_IDENTIFIER) && firstDestroy.Count() > 0)
            {
                // Counts every journal destroy entry this turn whose CardSource is this card,
                // including earlier ones that turn. Example: the first destruction plus two from
                // the Tears branch gives 3.
                int destroyedThisTurn = GameController.Game.Journal.DestroyCardEntriesThisTurn().Where(e => e.CardSource == this.Card).Count();
                if (DidDestroyCard(firstDestroy))
                {
                    TurnTaker tt = firstDestroy.First().CardToDestroy.Card.Owner;
                    string text = string.Format("Citizen Blood is in play. Citizen Sweat deals {0} {1} melee damage for the {1} ongoing cards that have been destroyed this turn.", tt.Name, destroyedThisTurn);
                    Log.Debug(text);
                    IEnumerator message = GameController.SendMessageAction(text, Priority.Medium, GetCardSource());
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(message);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(message);
                    }

                    // Deals destroyedThisTurn separate hits of 1 rather than one larger hit, so
                    // each hit is its own damage action.
                    for (int i = 0; i < destroyedThisTurn; i++)
                    {
                        List<Card> storedCharacter = new List<Card>();
                        // Picks one of tt's character cards into storedCharacter; this runs again
                        // on every pass of the loop.
                        IEnumerator e = FindCharacterCardToTakeDamage(tt, storedCharacter, this.Card, 1, DamageType.Melee);
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(e);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(e);
                        }

                        // If no character card was found, that hit is skipped.
                        Card target = storedCharacter.FirstOrDefault();
                        if (target != null)
                        {
                            IEnumerator dealDamageE = DealDamage(this.Card, target, 1, DamageType.Melee, false, false);
                            if (UseUnityCoroutines)
                            {
                                yield return GameController.StartCoroutine(dealDamageE);
                            }
                            else
                            {
                                GameController.ExhaustCoroutine(dealDamageE);
                            }
                        }
                    }
                }
            }
        }
    }
}
