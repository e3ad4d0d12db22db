/*
 * Whenever another card enters play by being played, rather than being put into play, this
 * distortion card makes the H targets with the lowest HP each gain 1 HP. The targets are found
 * first and then healed one by one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.RealmOfDiscord
{
    public class PositiveEnergyFieldCardController : DistortionCardController
    {
        public PositiveEnergyFieldCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            base.SpecialStringMaker.ShowLowestHP(1, () => H);
        }

        public override void AddTriggers()
        {
            // Excluding this card keeps its own entry into play from triggering the heal.
            this.AddTrigger<CardEntersPlayAction>((CardEntersPlayAction p) => p.CardEnteringPlay != this.Card && !p.IsPutIntoPlay, new Func<CardEntersPlayAction, IEnumerator>(this.LowestGainHPResponse), TriggerType.GainHP, TriggerTiming.After, ActionDescription.Unspecified, false, true, null, false, null, null);
        }

        private IEnumerator LowestGainHPResponse(CardEntersPlayAction play)
        {
            List<Card> storedResults = new List<Card>();
            // Describes the pending 1-HP gain to the lowest-HP search; the HP itself is gained in
            // the loop below.
            GainHPAction action = new GainHPAction(this.GameController, null, new int?(1), null);
            // Ranking 1 with H targets: with H = 3, the three lowest-HP targets of any kind are
            // stored.
            IEnumerator coroutine = FindTargetsWithLowestHitPoints(1, H, c => true, storedResults, action, null, false, false);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            foreach (Card card in storedResults)
            {
                coroutine = GainHP(card, 1);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
            yield break;
        }
    }
}
