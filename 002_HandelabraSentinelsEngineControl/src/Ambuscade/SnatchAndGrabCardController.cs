/*
 * When played, the character card hits the hero target with the highest HP for H − 2 melee damage,
 * then hits that same target for H − 1 energy damage. The first hit's damage actions are collected
 * into a list so the second hit can find its target once the first coroutine has finished.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Ambuscade
{
    public class SnatchAndGrabCardController : CardController
    {
        public SnatchAndGrabCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 1);
        }

        public override IEnumerator Play()
        {
            List<DealDamageAction> storedResults = new List<DealDamageAction>();
            //Play(), when it comes out, it deals 1 hero target with the highest HP H - 2 melee damage.
            int x = Game.H;
            // E.g. H = 4 gives 2 melee damage now and 3 energy damage in the follow-up.
            IEnumerator effect = base.DealDamageToHighestHP(this.CharacterCard, 1, (Card c) => c.IsHero, x - 2, DamageType.Melee, false, false, storedResults);

            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(effect);
            }
            else
            {
                this.GameController.ExhaustCoroutine(effect);
                yield return null;
            }

            // No recorded action, e.g. when no hero target was found, leaves dd null and skips the
            // follow-up hit.
            DealDamageAction dd = storedResults.FirstOrDefault();
            if(dd != null)
            {
                // The follow-up aims at OriginalTarget, the target recorded as first chosen on
                // that action.
                if(dd.OriginalTarget != null)
                {
                    //That target is then dealt H - 1 energy damage.
                    effect = base.DealDamage(this.CharacterCard, dd.OriginalTarget, x - 1, DamageType.Energy);

                    if (base.UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(effect);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(effect);
                        yield return null;
                    }
                }
            }
            yield break;
        }
    }
}
