/*
 * Acts as a title that a hero earns through card plays. A play qualifies while the responsible
 * hero has fewer than 3 counted plays this turn, and the title then goes to a character card of
 * that hero. Once the title sits below a card, the first damage dealt to that card each turn plays
 * the bottom card of its owner's deck, guarded by a per-turn flag. The status text shows per-hero
 * play counts while the title is unheld and the flag's state while it is held.
 */
using System;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.KaargraWarfang
{
	public class TitleChaosLordCardController : TitleCardController<PlayCardAction>
	{
        /// <summary>
        /// Per-turn card property key that PlayBottomCardResponse sets and that the trigger
        /// criterion and the status text read.
        /// </summary>
        private const string PlayedBottomCard = "PlayedBottomCard";

		public TitleChaosLordCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
            // Counts only real plays, not cards put into play, by the same turn taker this turn
            // since this card last moved into TitleDeckPlayArea. With 2 such plays, 2 < 3
            // qualifies; with 3 it no longer does.
            GameActionCriteria = (PlayCardAction p) => p.ResponsibleTurnTaker.IsHero && Journal.PlayCardEntriesThisTurn().Where((PlayCardJournalEntry e) => !e.IsPutIntoPlay && e.ResponsibleTurnTaker == p.ResponsibleTurnTaker).Where(Journal.SinceCardWasMoved<PlayCardJournalEntry>(Card, (MoveCardJournalEntry e) => e.ToLocation == TitleDeckPlayArea)).Count() < 3;
            TitleGrantedToWhom = (PlayCardAction p, List<Card> s) => FindCharacterCard(p.ResponsibleTurnTaker, SelectionType.MoveCardBelowCard, s);

            SpecialStringMaker.ShowIfElseSpecialString(() => GetCardThisCardIsBelow() == null, () =>
            {
                var playsThisTurn = Journal.PlayCardEntriesThisTurn().Where((PlayCardJournalEntry e) => !e.IsPutIntoPlay).Where(Journal.SinceCardWasMoved<PlayCardJournalEntry>(Card, (MoveCardJournalEntry e) => e.ToLocation == TitleDeckPlayArea));
                var heroes = playsThisTurn.Where(e => e.ResponsibleTurnTaker != null && e.ResponsibleTurnTaker.IsHero).Select(e => e.ResponsibleTurnTaker).Distinct();

                if (heroes.Count() > 0)
                {
                    List<string> pieces = new List<string>();
                    foreach (var hero in heroes)
                    {
                        int plays = playsThisTurn.Where(e => e.ResponsibleTurnTaker == hero).Count();
                        pieces.Add(hero.Name + " has played " + plays + " " + GenericStringExtensions.ToString_CardOrCards(plays));
                    }
                    return pieces.ToCommaList(true) + " this turn.";
                }
                else
                {
                    return "No players have played any cards yet this turn since this card entered play.";
                }
            }, () => HasBeenSetToTrueThisTurn(PlayedBottomCard) ? GetCardThisCardIsBelow().Title + " has been dealt damage this turn." : GetCardThisCardIsBelow().Title + " has not yet been dealt damage this turn.");
		}

        protected override void AddTitleGrantedTriggers()
        {
            // The first time each turn {BottomCardName} is dealt damage, play the bottom card of its owner's deck
            AddTrigger((DealDamageAction dd) => !HasBeenSetToTrueThisTurn(PlayedBottomCard) && dd.DidDealDamage && dd.Target == GetCardThisCardIsBelow(), PlayBottomCardResponse, TriggerType.PlayCard, TriggerTiming.After);
        }

        private IEnumerator PlayBottomCardResponse(DealDamageAction dd)
        {
            // Mark the ability as used this turn.
            if (GetCardThisCardIsBelow() != null)
            {
                // The flag is set before the play, so further damage to the same card during the
                // bottom card's effects fails the trigger's flag check.
                SetCardPropertyToTrueIfRealAction(PlayedBottomCard);
                // Play the bottom card of the owner's deck
                IEnumerator coroutine = PlayBottomCardOfDeck(DecisionMaker, FindTurnTakerController(GetCardThisCardIsBelow().Owner), false);
                if (base.UseUnityCoroutines)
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
