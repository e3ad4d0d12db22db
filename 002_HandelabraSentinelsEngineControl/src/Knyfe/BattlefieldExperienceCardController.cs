/*
 * Provides a power that deals 2 melee and 2 energy damage to one chosen target and then destroys
 * its own card. A when-destroyed trigger then draws a card for this hero and lets the player play
 * a card from hand. Because the power ends by destroying the card, using it also leads into that
 * draw-and-play response.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Knyfe
{
    public class BattlefieldExperienceCardController : CardController
    {
        public BattlefieldExperienceCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator UsePower(int index = 0)
        {
            var dealDamageActionList = new List<DealDamageAction>()
            {
                new DealDamageAction(GetCardSource(), new DamageSource(GameController, CharacterCard), null, 2, DamageType.Melee),
                new DealDamageAction(GetCardSource(), new DamageSource(GameController, CharacterCard), null, 2,DamageType.Energy)
            };
            // Passing 1 and 1 fixes the selection at a single target, which takes both damage
            // instances.
            IEnumerator coroutine = SelectTargetsAndDealMultipleInstancesOfDamage(dealDamageActionList, null, null, new int?(1), new int?(1), false, null);
            IEnumerator coroutineRemove = DestroyCard(Card);
            // The damage runs to completion before the destroy starts, so the card is still in
            // play while its power resolves.
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
                yield return this.GameController.StartCoroutine(coroutineRemove);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                this.GameController.ExhaustCoroutine(coroutineRemove);
                yield return null;
            }
            yield break;
        }

        public override void AddTriggers()
        {
            AddWhenDestroyedTrigger(OnDestroyResponse, TriggerType.DrawCard);
        }

        private IEnumerator OnDestroyResponse(DestroyCardAction dc)
        {
            // The draw comes first, so the card just drawn is already in hand when the play choice
            // comes next; both calls pass true as their second argument.
            IEnumerator coroutineDraw = DrawCard(HeroTurnTaker, true);
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutineDraw);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutineDraw);
                yield return null;
            }
            IEnumerator coroutinePlay = SelectAndPlayCardFromHand(HeroTurnTakerController, true);
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutinePlay);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutinePlay);
                yield return null;
            }
            yield break;
        }
    }
}
