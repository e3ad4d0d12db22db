/*
 * Defines Fanatic's base hero character: a power that hits one chosen target with two 1-point
 * instances of damage, melee and radiant, and three incapacitated abilities picked by index. Every
 * step wraps an engine coroutine and either hands it to Unity or exhausts it synchronously,
 * depending on UseUnityCoroutines.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Fanatic
{
    public class FanaticCharacterCardController : HeroCharacterCardController
    {
        public FanaticCharacterCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        /// <summary>
        /// Index 0 lets a hero play a card, 1 heals a chosen hero character card for 2, and 2
        /// boosts one hero target's next damage by 2; any other index does nothing beyond the final
        /// yield.
        /// </summary>
        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            switch (index)
            {
                case 0:
                    {
                        //"One player plays a card now."
                        IEnumerator e = this.SelectHeroToPlayCard(this.HeroTurnTakerController, false, true, false, null, null, null, false, true);
                        // Without Unity the coroutine is run to completion here and one null is
                        // yielded in its place, so the caller still sees a step.
                        if (base.UseUnityCoroutines)
                        {
                            yield return this.GameController.StartCoroutine(e);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(e);
                            yield return null;
                        }
                        break;
                    }
                case 1:
                    {
                        //"One hero character regains 2 HP."
                        IEnumerator e = this.SelectAndGainHP(this.HeroTurnTakerController, 2, false, (Card card) => card.IsHeroCharacterCard, 1, null, false);
                        if (base.UseUnityCoroutines)
                        {
                            yield return this.GameController.StartCoroutine(e);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(e);
                            yield return null;
                        }
                        break;
                    }
                case 2:
                    {
                        //"Increase the next damage dealt by a hero target by 2."
                        IEnumerator e = this.SelectHeroAndIncreaseNextDamageDealt(this.HeroTurnTakerController, 2, 1, null);
                        if (base.UseUnityCoroutines)
                        {
                            yield return this.GameController.StartCoroutine(e);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(e);
                            yield return null;
                        }
                        break;
                    }
            }
            // Reached after every case, including an unmatched index, so the enumerator always
            // yields at least once.
            yield return null;
        }

        /// <summary>
        /// The index parameter is ignored; there is a single power.
        /// </summary>
        public override IEnumerator UsePower(int index = 0)
        {
            //"Fanatic deals 1 melee damage and 1 radiant damage."
            List<DealDamageAction> damages = new List<DealDamageAction>();
            // Both actions use Fanatic's card as source, a null target and 1 damage; the target is
            // left open for the selection helper called below.
            damages.Add(new DealDamageAction(this.GetCardSource(), new DamageSource(this.GameController, this.Card), null, 1, DamageType.Melee));
            damages.Add(new DealDamageAction(this.GetCardSource(), new DamageSource(this.GameController, this.Card), null, 1, DamageType.Radiant));
            // Passing both actions in one list lets a single target selection apply to both damage
            // instances.
            IEnumerator e = this.SelectTargetAndDealMultipleInstancesOfDamage(damages);
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(e);
            }
            else
            {
                base.GameController.ExhaustCoroutine(e);
                yield return null;
            }
            yield break;
        }
    }
}
