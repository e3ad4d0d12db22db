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
    /// Fire-immune villain whose end-of-turn trigger lets each player trade one magma crystal from
    /// hand for three cards.
    /// </summary>
    public class CrystalCollectorCardController : CardController
    {
        public CrystalCollectorCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            //Crystal Collector is Immune to Fire damage
            AddImmuneToDamageTrigger((DealDamageAction dd) => dd.Target == Card && dd.DamageType == DamageType.Fire);

            //At the end of your turn, each player may discard a <card>magma crystal</card>. If a player does,
            //they draw 3 cards.
            AddEndOfTurnTrigger((Handelabra.Sentinels.Engine.Model.TurnTaker tt) => tt == TurnTaker, MagmaCrystalDiscardResponse, new TriggerType[] { TriggerType.DiscardCard, TriggerType.DrawCard });
        }

        /// <summary>
        /// Each player discards zero or one card, so storedResults holds at most one entry per
        /// player; with four players discarding, twelve cards are drawn in total.
        /// </summary>
        private IEnumerator MagmaCrystalDiscardResponse(PhaseChangeAction action)
        {
            //create a list of discard actions
            List<DiscardCardAction> storedResults = new List<DiscardCardAction>();

            //create our criteria for discarding what to discard
            LinqCardCriteria magmaCrystalCriteria = new LinqCardCriteria((Card c) => IsMagmaCrystal(c) && c.Location.IsHand, "magma crystal", true);

            //each player may discard a magma crystal card
            IEnumerator coroutine = EachPlayerDiscardsCards(0, 1, storedResults, cardCriteria: magmaCrystalCriteria);
            // The same coroutine is either handed to Unity or run to completion inline; both
            // branches must stay in step in every method here.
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
                //for each
                for (int i = 0; i < storedResults.Count(); i++)
                {
                    //hero controller from the discard
                    HeroTurnTakerController hero = storedResults[i].HeroTurnTakerController;

                    //if we found one
                    if (hero != null)
                    {
                        //controller draws 3 cards
                        coroutine = DrawCards(hero, 3);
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

            yield break;
        }
    }
}
