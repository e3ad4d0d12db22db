/*
 * Destroys a component card once its owner's character card has taken enough damage. In the normal
 * game (not challenge mode, or a promo character card), an after-damage trigger on CharacterCard
 * calls ShouldBeDestroyedNow. That check sums this round's journal damage entries against
 * CharacterCard since this card was played, and at 7 or more DestroyIfSevenResponse posts a
 * message and destroys the card. In challenge mode with a non-promo character, no trigger is
 * added, ShouldBeDestroyedNow drops the damage test, and the special string is built from two
 * journal properties instead of the standard damage readout.
 */
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


namespace Handelabra.Sentinels.Engine.Controller.Omnitron
{
    public class ComponentCardController : CardController
    {
        public ComponentCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // Captured by the message lambda and refreshed from the journal each time the string
            // is built; a null result is displayed as 0.
            int? damageTaken = null;
            // Challenge mode with a non-promo character gets a custom text; every other case uses
            // the engine's standard damage-taken readout in the else branch.
            if (TurnTaker.IsChallenge && !CharacterCard.IsPromoCard)
            {
                Func<string> message = () =>
                {
                    damageTaken = GameController.GetCardPropertyJournalEntryInteger(CharacterCard, "DamageTakenThisRound");
                    string destroyedText;
                    if (GameController.GetCardPropertyJournalEntryBoolean(CharacterCard, "DestroyedComponentThisRound") == true)
                    {
                        destroyedText = "since the last Component destroyed ";
                    }
                    else
                    {
                        destroyedText = "";
                    }
                    // Example: with 5 recorded and the destroyed flag true, this reads "Omnitron
                    // has been dealt 5 damage since the last Component destroyed this round."
                    return string.Format("Omnitron has been dealt {0} damage " + destroyedText + "this round.", damageTaken != null ? damageTaken.Value.ToString() : "0");
                };
                var specialString = SpecialStringMaker.ShowSpecialString(message, () => true);
                // Both branches hide the string while CharacterCard is out of play or has no game
                // text.
                specialString.Condition = () => CharacterCard.IsInPlayAndHasGameText;
            }
            else
            {
                var specialString = SpecialStringMaker.ShowDamageTaken(CharacterCard, null, null, true, () => true, null, Card, true, false, false);
                specialString.Condition = () => CharacterCard.IsInPlayAndHasGameText;
            }

        }

        private bool OutputShown { get; set; }

        public override void AddTriggers()
        {
            // The same condition as the first branch of ShouldBeDestroyedNow, so the trigger
            // exists only when the damage test applies.
            if (!TurnTaker.IsChallenge || CharacterCard.IsPromoCard)
            {
                //If Omnitron has been dealt 7 or more damage this round since this card entered play, destroy this card.
                AddTrigger((DealDamageAction dealDamage) => Card.IsInPlayAndHasGameText
                && dealDamage.Target == CharacterCard && ShouldBeDestroyedNow(), DestroyIfSevenResponse, TriggerType.DestroyCard, TriggerTiming.After);
            }
        }

        #region HelperFunctions

        /// <summary>
        /// Normal game: true when this card is in play with game text, the damage total is 7 or
        /// more, and no card controller makes it indestructible. Challenge mode with a non-promo
        /// character keeps only the in-play and indestructible checks.
        /// </summary>
        public override bool ShouldBeDestroyedNow()
        {
            if (!TurnTaker.IsChallenge || CharacterCard.IsPromoCard)
            {
                return Card.IsInPlayAndHasGameText 
                    && HasBeenDealtSevenOrMoreDamageThisRound() 
                    && (DoesAnyCardControllerMakeAnotherCardIndestructible(Card) == null);
            }
            return Card.IsInPlayAndHasGameText 
                && (DoesAnyCardControllerMakeAnotherCardIndestructible(Card) == null);
        }

        /// <summary>
        /// The message coroutine is run to completion before DestroyCard starts, so the message
        /// always appears before the card leaves play; each step goes through StartCoroutine under
        /// Unity or is exhausted synchronously otherwise.
        /// </summary>
        private IEnumerator DestroyIfSevenResponse(DealDamageAction dealDamage)
        {
            IEnumerator coroutine = GameController.SendMessageAction($"Omnitron has been dealt 7 or more damage this round. Destroying {this.Card.Title}.", Priority.Medium, this.GetCardSource());

            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            Log.Debug($"Omnitron has been dealt 7 or more damage this round. Destroying {this.Card.Title}.");


            coroutine = this.DestroyCard(this.Card, false, null, null, null, null, null, null);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            OutputShown = false;
            yield break;
        }

        /// <summary>
        /// Example: hits of 3 and 4 since this card came out total 7, so this returns true; hits of
        /// 3 and 3 total 6, so it returns false.
        /// </summary>
        private bool HasBeenDealtSevenOrMoreDamageThisRound()
        {
            bool completeThis = AmountOfDamageThatHasBeenDealtToOmnitronThisRoundSinceCardCameOut() >= 7;

            if (completeThis && !OutputShown)
            {
                OutputShown = true;
            }

            return completeThis;
        }

        /// <summary>
        /// Counts only entries from this round made after this card was played, and only those
        /// whose target is CharacterCard; damage to other targets is ignored, and no entries sum to
        /// 0.
        /// </summary>
        private int AmountOfDamageThatHasBeenDealtToOmnitronThisRoundSinceCardCameOut()
        {
            return Game.Journal.DealDamageEntriesThisRoundSinceCardWasPlayed(Card)
                .Where(e => e.TargetCard == CharacterCard)
                .Sum(e => e.Amount);
        }
        #endregion
    }
}
