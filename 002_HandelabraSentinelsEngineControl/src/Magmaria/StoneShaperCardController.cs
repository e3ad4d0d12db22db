using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Magmaria
{
    /// <summary>
    /// Fire-immune villain that lets players who discard a magma crystal shield one target for a
    /// turn.
    /// </summary>
    public class StoneShaperCardController : CardController
    {
        public StoneShaperCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        /// <summary>
        /// Only DiscardCard is declared, even though a status effect may follow.
        /// </summary>
        public override void AddTriggers()
        {
            //Stone Shaper is Immune to Fire damage
            AddImmuneToDamageTrigger((DealDamageAction dd) => dd.Target == Card && dd.DamageType == DamageType.Fire);

            //At the end of your turn, each player may discard a <card>magma crystal</card>. If a player does,
            //they may select a target. Reduce damage dealt to that target by 1 until the start of the next villain turn.
            AddEndOfTurnTrigger((Handelabra.Sentinels.Engine.Model.TurnTaker tt) => tt == TurnTaker, MagmaCrystalDiscardResponse, new TriggerType[] { TriggerType.DiscardCard });
        }

        private IEnumerator MagmaCrystalDiscardResponse(PhaseChangeAction action)
        {
            //create a list of discard actions
            List<DiscardCardAction> storedResults = new List<DiscardCardAction>();

            //create our criteria for discarding what to discard
            LinqCardCriteria magmaCrystalCriteria = new LinqCardCriteria((Card c) => IsMagmaCrystal(c) && c.Location.IsHand, "magma crystal", true);

            //each player may discard a magma crystal card
            IEnumerator coroutine = EachPlayerDiscardsCards(0, 1, storedResults, cardCriteria: magmaCrystalCriteria);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
            }

            //if any card was discarded
            if (storedResults.Count() > 0)
            {
                // The villain's decision maker only orders the players; each selected player then
                // chooses a target.
                coroutine = SelectTurnTakersAndDoAction(DecisionMaker,
                                                        // All players who have a magma crystal discarded.
                                                        new LinqTurnTakerCriteria(tt => storedResults.Where(dc => dc.HeroTurnTakerController.TurnTaker == tt).Count() > 0,
                                                                                  "players who discarded a magma crystal"),
                                                        SelectionType.SelectFunction, // SelectHeroTarget would be nice, but multiple
                                                        SelectTargetAndReduceDamage);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                }
            }
            yield break;
        }

        // Selects a target and reduces damage dealt to that target by 1 until the start of the next turn.
        private IEnumerator SelectTargetAndReduceDamage(TurnTaker tt)
        {
            // Non-hero turn takers are ignored because the target selection needs a hero
            // controller.
            if (tt != null && tt.IsHero)
            {
                List<SelectCardDecision> targets = new List<SelectCardDecision>();
                IEnumerator coroutine = base.SelectCard(FindHeroTurnTakerController(tt.ToHero()),
                                                        SelectionType.ReduceDamageTaken,
                                                        new LinqCardCriteria(c => c.IsTarget && c.IsInPlay, (Func<string>)null),
                                                        targets,
                                                        true);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                }
                SelectCardDecision target = targets.FirstOrDefault();
                if (target != null)
                {
                    ReduceDamageStatusEffect effect = new ReduceDamageStatusEffect(1);
                    effect.TargetCriteria.IsSpecificCard = target.SelectedCard;
                    // Expiry is tied to this villain's next turn start, not the chooser's turn.
                    effect.UntilStartOfNextTurn(TurnTaker);
                    // The reduction ends early if the shielded card leaves play, so it cannot
                    // carry over to a card returning later.
                    effect.UntilCardLeavesPlay(target.SelectedCard);

                    coroutine = AddStatusEffect(effect);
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
