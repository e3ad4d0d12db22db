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
    /// Fire-immune villain that, for each magma crystal discarded at the end of its turn, hits one
    /// non-Magmarian target twice.
    /// </summary>
    public class SeismicDefenderCardController : CardController
    {
        public SeismicDefenderCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            //Seismic Defender is Immune to Fire damage
            AddImmuneToDamageTrigger((DealDamageAction dd) => dd.Target == Card && dd.DamageType == DamageType.Fire);

            //At the end of your turn, each player may discard a <card>magma crystal</card>. If a player does,
            //Seismic Defender deals 3 Melee and 3 Heat damage to one non-Magmarian target for each card discarded this way.
            AddEndOfTurnTrigger((Handelabra.Sentinels.Engine.Model.TurnTaker tt) => tt == TurnTaker, MagmaCrystalDiscardResponse, new TriggerType[] { TriggerType.DiscardCard, TriggerType.DealDamage });
        }

        private IEnumerator MagmaCrystalDiscardResponse(PhaseChangeAction action)
        {
            //create a list of discard actions
            List<DiscardCardAction> storedResults = new List<DiscardCardAction>();

            //create our criteria for discarding what to discard
            LinqCardCriteria magmaCrystalCriteria = new LinqCardCriteria((Card c) => IsMagmaCrystal(c) && c.Location.IsHand, "magma crystal", true);

            //each player may discard a magma crystal card
            IEnumerator coroutine = EachPlayerDiscardsCards(0, 1, storedResults, cardCriteria: magmaCrystalCriteria);
            // Discards are optional, zero to one per player, so discardCount equals the number of
            // players who chose to discard.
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
                //discard count
                int discardCount = storedResults.Count();

                //append a list of possible sources for damage
                List<DealDamageAction> dealDamageActions = new List<DealDamageAction>();

                //melee
                dealDamageActions.Add(new DealDamageAction(GetCardSource(), new DamageSource(GameController, Card), null, 3, DamageType.Melee));

                //fire
                dealDamageActions.Add(new DealDamageAction(GetCardSource(), new DamageSource(GameController, Card), null, 3, DamageType.Fire));

                //seismic defender deals 3 melee and 3 heat to non-magmarians
                coroutine = SelectTargetsAndDealMultipleInstancesOfDamage(dealDamageActions, (Card c) => !c.IsMagmarian, null, discardCount, discardCount);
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
    }
}
