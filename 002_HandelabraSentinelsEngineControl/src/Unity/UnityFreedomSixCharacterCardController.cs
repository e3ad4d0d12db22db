/*
 * Hero character card with one power and three incapacitated abilities. The power has the
 * character deal 4 energy damage to itself and then lets the hero play a mechanical golem from
 * hand. The incapacitated abilities are chosen by index and each runs one engine selection.
 */
using System.Collections;
using Handelabra;
using Handelabra.Sentinels;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Unity
{
    public class UnityFreedomSixCharacterCardController : HeroCharacterCardController
    {
        public UnityFreedomSixCharacterCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator UsePower(int index = 0)
        {
            // Source and target are both Card, so the character takes 4 energy damage from itself
            // before the golem play.
            IEnumerator coroutine = this.DealDamage(Card, Card, 4, DamageType.Energy, false, false, false, null, null, null);
            // The golem play comes after the self-damage in both execution modes.
            IEnumerator playGolemCoroutine = this.SelectAndPlayCardFromHand(base.HeroTurnTakerController, false, null, new LinqCardCriteria((Card c) => c.IsMechanicalGolem, "mechanical golem", true, false, null, null), true, false, true);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
                yield return base.GameController.StartCoroutine(playGolemCoroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                base.GameController.ExhaustCoroutine(playGolemCoroutine);
                yield return null;
                yield break;
            }
            yield break;
        }

        /// <summary>
        /// Index 0 lets a hero draw, index 1 lets a hero play a card, and index 2 destroys a
        /// non-character device. Any other index falls through to the final null yield and does
        /// nothing.
        /// </summary>
        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            switch (index)
            {
                case 0:
                    IEnumerator drawCards = this.SelectHeroToDrawCard(base.HeroTurnTakerController, false, true, false, null, null, null);
                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(drawCards);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(drawCards);
                        yield return null;
                    }
                    break;
                case 1:
                    IEnumerator playCard = this.SelectHeroToPlayCard(base.HeroTurnTakerController, false, true, false, null, null, null, false, true);
                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(playCard);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(playCard);
                        yield return null;
                    }
                    break;
                case 2:
                    // The criteria exclude character cards, so only devices that are not character
                    // cards can be destroyed.
                    IEnumerator destroyDevice = this.SelectAndDestroyCard(base.HeroTurnTakerController, new LinqCardCriteria((Card c) => !c.IsCharacter && c.IsDevice, "non-character device", true, false, null, null), false, null);
                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(destroyDevice);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(destroyDevice);
                        yield return null;
                    }
                    break;
            }
            // Reached after every case, including an unknown index, so the coroutine always yields
            // at least once.
            yield return null;
        }
    }
}
