/*
 * Finds the hero target with the highest HP and hits it with three 1-point instances of damage
 * from the villain character card: fire, cold and lightning. The three DealDamageAction objects
 * are built first, with no target. They are handed to the highest-HP search and then reused for
 * the damage itself, so one list describes both the choice and the hits.
 */
using System;
using System.Collections;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.Progeny
{
    public class ElementalOutburstCardController : CardController
    {
        public ElementalOutburstCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // Adds a display string for players showing which hero target currently has the
            // highest HP.
            base.SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 1);
        }

        public override IEnumerator Play()
        {
            List<DealDamageAction> info = new List<DealDamageAction>();
            // The target argument is null because the target is not known yet; it is resolved by
            // the search below.
            info.Add(new DealDamageAction(GetCardSource(null), new DamageSource(GameController, this.CharacterCard), null, 1, DamageType.Fire, false, null, null, null, false));
            info.Add(new DealDamageAction(GetCardSource(null), new DamageSource(GameController, this.CharacterCard), null, 1, DamageType.Cold, false, null, null, null, false));
            info.Add(new DealDamageAction(GetCardSource(null), new DamageSource(GameController, this.CharacterCard), null, 1, DamageType.Lightning, false, null, null, null, false));
            List<Card> storedResults = new List<Card>();
            // The selected card is written into storedResults, and the pending damage list is
            // passed in as well so the search can take those hits into account.
            IEnumerator coroutine = base.FindTargetWithHighestHitPoints(1, (Card c) => c.IsHero, storedResults, info, false, null);
            if (this.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            // If no hero target is found, storedResults stays empty and none of the three
            // instances is dealt.
            if (storedResults.Count<Card>() > 0)
            {
                // The predicate limits every instance to the single card found above, so all three
                // hit the same target.
                coroutine = base.DealMultipleInstancesOfDamage(info, (Card c) => storedResults.Contains(c), null, null, null);
                if (this.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
            yield break;
        }
    }
}
