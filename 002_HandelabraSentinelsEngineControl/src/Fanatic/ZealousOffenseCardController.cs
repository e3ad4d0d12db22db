/*
 * Runs two turn-bound triggers for Fanatic: at the start of her turn she may pick up to 2
 * non-character targets that then cannot deal damage until her next turn begins, and at the end of
 * her turn this card destroys itself unless she has dealt at least 3 damage that turn. Damage is
 * totalled from the game journal, and the same per-turn total is shown on the card during her own
 * turn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Linq;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.Fanatic
{
    public class ZealousOffenseCardController : CardController
    {
        public ZealousOffenseCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // The Condition makes the damage display apply only while Fanatic's turn taker is the
            // active one.
            SpecialStringMaker.ShowDamageDealt(new LinqCardCriteria(this.CharacterCard), null, null, true, () => true, null, false, true, null, false, null).Condition = () => this.GameController.ActiveTurnTaker == this.TurnTaker;
        }

        public override void AddTriggers()
        {
            //At the start of Fanatic's turn, up to 2 non-character targets cannot deal damage until the start of her next turn.
            AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, (PhaseChangeAction phaseChange) => this.SelectTargetsResponse(phaseChange), TriggerType.Hidden);

            AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, DestroyIfApplicableResponse, TriggerType.DestroyCard);
        }

        private IEnumerator DestroyIfApplicableResponse(PhaseChangeAction phaseChange)
        {
            // Counts all damage from her character card this turn regardless of type or target;
            // e.g. 1 melee plus 1 radiant gives 2, below 3, so the card is destroyed.
            if (GetDamageDealtByFanaticThisTurn() < 3)
            {
                IEnumerator message = this.GameController.SendMessageAction("Fanatic has not dealt at least 3 damage this turn. Destroying Zealous Offense.", Priority.High, this.GetCardSource());
                if (base.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(message);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(message);
                    yield return null;
                }
                Log.Debug("Fanatic has not dealt at least 3 damage this turn. Destroying Zealous Offense.");

                IEnumerator destroyE = this.DestroyCard(this.Card);
                if (base.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(destroyE);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(destroyE);
                    yield return null;
                }
            }
            yield break;
        }

        private IEnumerator SelectTargetsResponse(PhaseChangeAction phaseChange)
        {
            List<SelectCardsDecision> storedResults = new List<SelectCardsDecision>();

            // Selects up to 2 in-play non-character targets with a minimum of 0, so choosing none
            // is allowed.
            IEnumerator selectE = this.SelectCards(this.HeroTurnTakerController, SelectionType.SelectTargetNoDamage, (Card card) => card.IsInPlay && !card.IsCharacter && card.IsTarget, 2, storedResults, false, new int?(0), true, false, false, null);
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(selectE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(selectE);
                yield return null;
            }

            // Nothing is applied if the selection produced no decision.
            if (storedResults.Count() > 0)
            {
                // Null selections are dropped, leaving only the chosen cards.
                IEnumerable<Card> targets = from d in storedResults.FirstOrDefault().SelectCardDecisions
                                            where d.SelectedCard != null
                                            select d.SelectedCard;

                for (int i = 0; i < targets.Count(); i++)
                {
                    // Each target gets its own status effect, limited to damage from that specific
                    // card.
                    CannotDealDamageStatusEffect effect = new CannotDealDamageStatusEffect();
                    effect.SourceCriteria.IsSpecificCard = targets.ElementAt(i);
                    // The effect ends at the start of Fanatic's next turn or when the target
                    // leaves play.
                    effect.UntilStartOfNextTurn(this.TurnTaker);
                    effect.UntilCardLeavesPlay(targets.ElementAt(i));

                    IEnumerator applyE = this.AddStatusEffect(effect, true);
                    if (base.UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(applyE);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(applyE);
                        yield return null;
                    }
                }
            }

            yield break;
        }

        /// <summary>
        /// Sums the amounts of this turn's damage journal entries whose source is her character
        /// card; entries with no source card are skipped, and no entries yields 0.
        /// </summary>
        private int GetDamageDealtByFanaticThisTurn()
        {
            return (from e in this.GameController.Game.Journal.DealDamageEntriesThisTurn()
                    where e.SourceCard != null && e.SourceCard == this.CharacterCard
                    select e).Sum((DealDamageJournalEntry e) => e.Amount);
        }
    }
}
