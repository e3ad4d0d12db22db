/*
 * Tachyon deals one chosen target 2 melee damage, then 2 sonic damage if that target has damaged
 * her since her last turn. Play records the selection in a list and reads that list after the
 * melee hit. HasTargetDealtDamageToTachyonSinceHerLastTurn decides eligibility from the game
 * journal, and the constructor only adds a status text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.Tachyon
{
    public class SupersonicResponseCardController : CardController
    {
        public SupersonicResponseCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // Adds a status text about damage that Tachyon's character card has taken from cards
            // that are targets and in play.
            SpecialStringMaker.ShowDamageTaken(this.CharacterCard, 
                new LinqCardCriteria((Card c) => c.IsTarget && c.IsInPlay, "targets"),
                null, false, () => true, TurnTaker, null, false, false, true);
        }

        public override IEnumerator Play()
        {
            //Tachyon deals 1 target 2 melee damage. If that target dealt damage to Tachyon since her last turn, she deals it 2 sonic damage.
            List<SelectCardDecision> target = new List<SelectCardDecision>();
            // Given a card, builds a 2 sonic damage action from Tachyon to it when the journal
            // check passes, or returns null when it does not. It is passed to
            // SelectTargetAndDealDamage along with the melee hit.
            Func<Card, IEnumerable<DealDamageAction>> dealDamageOptional = (Card c) =>
            {
                if (HasTargetDealtDamageToTachyonSinceHerLastTurn(c))
                {
                    return new DealDamageAction[] {
                        new DealDamageAction(GetCardSource(), new DamageSource(GameController, CharacterCard),
                                        c, 2, DamageType.Sonic)
                    };
                }
                return null;
            };
            IEnumerator dealDamageE = SelectTargetAndDealDamage(this.CharacterCard,
                (Card card) => 2,
                DamageType.Melee,
                false, false, null,
                target,
                null, false, false,
                dealDamageOptional,
                null, false
                );
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(dealDamageE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(dealDamageE);
                yield return null;
            }

            // The target list holds the selection decision; if no decision was made or no card was
            // selected, there is nothing to follow up.
            if (target.FirstOrDefault() != null && target.FirstOrDefault().SelectedCard != null)
            {
                Card targetCard = target.FirstOrDefault().SelectedCard;
                // The check runs after the melee hit, so a target that left play or lost its game
                // text from that hit fails IsInPlayAndHasGameText and takes no sonic damage.
                if (HasTargetDealtDamageToTachyonSinceHerLastTurn(targetCard))
                {
                    IEnumerator sonicDamageE = DealDamage(this.CharacterCard, targetCard, 2, DamageType.Sonic);
                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(sonicDamageE);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(sonicDamageE);
                        yield return null;
                    }
                }
            }
            yield break;
        }

        private IEnumerable<Card> GetTargetsThatHaveDealtDamageToTachyonSinceHerLastTurn()
        {
            return GameController.Game.Journal.DealDamageEntriesToTargetSinceLastTurn(this.CharacterCard,
                TurnTaker).Where((DealDamageJournalEntry e) => e.SourceCard != null && 
                    HasTargetDealtDamageToTachyonSinceHerLastTurn(e.SourceCard)).Select((DealDamageJournalEntry e) => e.SourceCard).Distinct();
        }

        /// <summary>
        /// Returns true only for a target that is in play with game text and whose latest
        /// positive-amount damage to Tachyon, among journal entries since the turn taker's last
        /// turn, was logged after the target's latest play. A card with no play entry passes on any
        /// such damage. Example: damage at index 12 and last play at index 7 gives true; if the
        /// card is replayed at index 15, the result is false.
        /// </summary>
        private bool HasTargetDealtDamageToTachyonSinceHerLastTurn(Card target)
        {
            if (target.IsTarget)
            {
                DealDamageJournalEntry lastAmountDealt = GameController.Game.Journal.DealDamageEntriesFromTargetToTargetSinceLastTurn(target, this.CharacterCard, TurnTaker).Where((DealDamageJournalEntry d) => d.Amount > 0).LastOrDefault();
                if (lastAmountDealt != null && target.IsInPlayAndHasGameText)
                {
                    int? lastIndex = GameController.Game.Journal.GetEntryIndex(lastAmountDealt);
                    PlayCardJournalEntry lastCardPlay = GameController.Game.Journal.PlayCardEntries().Where((PlayCardJournalEntry c) => c.CardPlayed == target).LastOrDefault();
                    if (lastCardPlay != null)
                    {
                        int? playIndex = GameController.Game.Journal.GetEntryIndex(lastCardPlay);
                        // If either index has no value, the nullable comparison is false, and so
                        // is the whole condition.
                        if (lastIndex > playIndex && lastIndex.HasValue && playIndex.HasValue)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
