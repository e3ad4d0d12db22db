/*
 * Character card controller for that hero. It provides a single power that deals 1 melee damage to
 * a chosen target and three incapacitated abilities selected by index. Each branch builds one
 * engine coroutine and either yields it through GameController.StartCoroutine or runs it with
 * ExhaustCoroutine, chosen by UseUnityCoroutines. The three abilities play an equipment card from
 * a hero trash, let a chosen hero draw, and destroy an ongoing card.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.MrFixer
{
    public class MrFixerCharacterCardController : HeroCharacterCardController
    {
        public MrFixerCharacterCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        /// <summary>
        /// The damage source is this.Card, because this controller's card is the character itself.
        /// The power index is ignored, so any index gives the same 1-melee hit.
        /// </summary>
        public override IEnumerator UsePower(int index = 0)
        {
            // Deal 1 target 1 melee damage.
            IEnumerator melee = this.SelectTargetAndDealDamage(this.Card, 1, DamageType.Melee);
            if (UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(melee);
            }
            else
            {
                base.GameController.ExhaustCoroutine(melee);
                yield return null;
            }

            yield break;
        }

        /// <summary>
        /// Index 0, 1 and 2 select an ability. Any other index matches no case and reaches the
        /// final yield break without acting.
        /// </summary>
        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            switch (index)
            {
                case 0:
                    // { MrFixer } may play an equipment card from any hero trash.
                    IEnumerator coroutine = this.SelectAndPlayCard(this.DecisionMaker, (Card c) => this.IsEquipment(c) && c.IsInTrash && c.IsHero, false, true, "There are no equipment cards in any hero's trash to put into play.");
                    if (UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(coroutine);
                        yield return null;
                    }
                    break;
                case 1:
                    // Another hero draws a card.
                    IEnumerator drawCoroutine = base.SelectHeroToDrawCard(this.HeroTurnTakerController);
                    if (UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(drawCoroutine);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(drawCoroutine);
                        yield return null;
                    }
                    break;
                case 2:
                    // Destroy an ongoing.
                    IEnumerator destroyOngoingCoroutine = base.SelectAndDestroyCard(this.HeroTurnTakerController, new LinqCardCriteria((Card c) => c.IsOngoing, "ongoing"));
                    if (UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(destroyOngoingCoroutine);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(destroyOngoingCoroutine);
                        yield return null;
                    }

                    break;
            }

            yield break;
        }
    }
}
