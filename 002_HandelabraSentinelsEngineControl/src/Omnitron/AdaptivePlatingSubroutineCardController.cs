/*
 * Gives Omnitron's character card immunity to one damage type: the type of the most recent damage
 * greater than zero it took after this card's latest play entry in the game journal.
 * GetDamageTypeThatOmnitronIsImmuneTo works out that type from the journal. A trigger that runs
 * before damage uses it to make matching damage immune, and a trigger that runs after damage
 * announces the new type. Only the first copy of this card in play acts or shows text, so
 * duplicate copies add no second immunity or message. The two special strings have opposite
 * HasValue conditions, so at most one shows at a time.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Omnitron
{
    public class AdaptivePlatingSubroutineCardController : CardController
    {
        public AdaptivePlatingSubroutineCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // Shown while Omnitron is in play but no damage to it has been journaled after this
            // card's play entry, so no immunity exists yet.
            SpecialStringMaker.ShowSpecialString(() => "Omnitron has been dealt no damage since " + this.Card.Title + " entered play.", () => IsFirstOrOnlyCopyOfThisCardInPlay()).Condition = () => CharacterCard.IsInPlayAndHasGameText && !GetDamageTypeThatOmnitronIsImmuneTo().HasValue;
            SpecialStringMaker.ShowSpecialString(() => "Omnitron is currently immune to " + this.GetDamageTypeThatOmnitronIsImmuneTo() + " damage.", () => IsFirstOrOnlyCopyOfThisCardInPlay(), () => new Card[] { CharacterCard }).Condition = () => CharacterCard.IsInPlayAndHasGameText && GetDamageTypeThatOmnitronIsImmuneTo().HasValue;
        }

        /// <summary>
        /// The immunity trigger runs before damage so a matching hit can be stopped before it
        /// lands. The warning trigger runs after damage and needs DidDealDamage, so blocked or zero
        /// hits announce nothing.
        /// </summary>
        public override void AddTriggers()
        {
            //Immunity
            this.AddTrigger((DealDamageAction dealDamage) => dealDamage.Target == CharacterCard, ImmuneResponse, TriggerType.ImmuneToDamage, TriggerTiming.Before);
            //Warning message
            this.AddTrigger((DealDamageAction dealDamage) => CharacterCard.IsInPlayAndHasGameText && dealDamage.Target == CharacterCard && dealDamage.DidDealDamage, WarningMessageResponse, TriggerType.Hidden, TriggerTiming.After);
        }

        public override IEnumerator Play()
        {
            yield return null;
        }

        /// <summary>
        /// Reports the type of the action that just dealt damage, not a journal lookup.
        /// </summary>
        private IEnumerator WarningMessageResponse(DealDamageAction dealDamage)
        {
            if (IsFirstOrOnlyCopyOfThisCardInPlay())
            {
                IEnumerator message = this.GameController.SendMessageAction("Omnitron used Adaptive Plating Subroutine to become immune to " + dealDamage.DamageType + " damage.", Priority.High, this.GetCardSource(), null, false);
                // Under Unity the started coroutine is yielded so the caller waits for it;
                // otherwise ExhaustCoroutine runs it to the end at once.
                if (UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(message);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(message);
                    yield return null;
                }
                Log.Debug("Omnitron used Adaptive Plating Subroutine to become immune to " + dealDamage.DamageType + " damage. ");
            }
            yield return null;
            yield break;
        }

        private IEnumerator ImmuneResponse(DealDamageAction dealDamage)
        {
            DamageType? immuneDamageType = GetDamageTypeThatOmnitronIsImmuneTo();
            // Example: Omnitron took 3 fire damage after this card was played, so fire damage is
            // made immune while lightning still lands, and lightning then becomes the new type.
            if (immuneDamageType.HasValue && IsFirstOrOnlyCopyOfThisCardInPlay() && dealDamage.DamageType == immuneDamageType.Value)
            {
                IEnumerator immuneE = ImmuneToDamage(dealDamage);
                if (UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(immuneE);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(immuneE);
                    yield return null;
                }
            }
            yield break;
        }

        /// <summary>
        /// Finds the newest damage entry against Omnitron with Amount above 0 and the newest play
        /// entry for this card, then compares their journal positions. Example: play at index 10
        /// and damage at index 7 give null; damage at index 12 gives that entry's type. With no
        /// play entry for this card the result is null.
        /// </summary>
        private DamageType? GetDamageTypeThatOmnitronIsImmuneTo()
        {
            DealDamageJournalEntry lastOmnitronDealDamageJournalEntry = this.GameController.Game.Journal.MostRecentDealDamageEntry((DealDamageJournalEntry e) => e.TargetCard == CharacterCard && e.Amount > 0);
            PlayCardJournalEntry lastPlayCardJournalEntry = this.GameController.Game.Journal.QueryJournalEntries((PlayCardJournalEntry e) => e.CardPlayed == Card).LastOrDefault();
            if (lastPlayCardJournalEntry != null)
            {
                int? dealDamageEntryInteger = this.GameController.Game.Journal.GetEntryIndex(lastOmnitronDealDamageJournalEntry);
                int? playCardJournalEntryInteger = this.GameController.Game.Journal.GetEntryIndex(lastPlayCardJournalEntry);
                // Both indices must exist, and the damage must come strictly after the play, so
                // damage from before this card's latest play never counts.
                if (dealDamageEntryInteger.HasValue && playCardJournalEntryInteger.HasValue && dealDamageEntryInteger.Value > playCardJournalEntryInteger.Value)
                {
                    return lastOmnitronDealDamageJournalEntry.DamageType;
                }
            }
            return null;
        }
    }
}
