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
    /// Fire-immune villain whose end-of-turn trigger lets each player swap a magma crystal for an
    /// extra power use.
    /// </summary>
    public class EmberShamanCardController : CardController
    {
        public EmberShamanCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            //Ember Shaman is Immune to Fire damage
            AddImmuneToDamageTrigger((DealDamageAction dd) => dd.Target == Card && dd.DamageType == DamageType.Fire);

            //At the end of your turn, each player may discard a <card>magma crystal</card>. If a player does,
            //they may use a power.
            AddEndOfTurnTrigger((Handelabra.Sentinels.Engine.Model.TurnTaker tt) => tt == TurnTaker, MagmaCrystalDiscardResponse, new TriggerType[] { TriggerType.DiscardCard, TriggerType.UsePower });
        }

        /// <summary>
        /// A player gets one power per discard, at most one, since each may discard zero or one
        /// card.
        /// </summary>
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
                //for each
                for (int i = 0; i < storedResults.Count(); i++)
                {
                    //hero controller from the discard
                    HeroTurnTakerController hero = storedResults[i].HeroTurnTakerController;

                    //if we found one
                    if (hero != null)
                    {
                        //invite that controller to use a power
                        coroutine = base.SelectAndUsePower(hero, true, null, null, false, false, true);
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
