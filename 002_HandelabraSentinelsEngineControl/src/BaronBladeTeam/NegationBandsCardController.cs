/*
 * Once per turn, the first damage that would be dealt to the character card is reduced by its full
 * amount, and the character card then gains 2 HP. A card property under the key
 * FirstTimeWouldBeDealtDamage records that the effect has been used this turn, and Play, the
 * trigger condition, the response and the helper text all read it. Play sets the key if the
 * character card was already damaged this turn, so a card played after a hit does not block damage
 * until the next turn.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.BaronBladeTeam
{
    public class NegationBandsCardController : CardController
    {
        public const string FirstTimeWouldBeDealtDamage = "FirstTimeWouldBeDealtDamage";

        /// <summary>
        /// The trigger is stored so that ReduceDamage can credit the reduction to it.
        /// </summary>
        private ITrigger _reduceTrigger;

        public NegationBandsCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // The helper text reads the same per-turn key, and it is shown only while this card is
            // in play with game text.
            SpecialStringMaker.ShowIfElseSpecialString(() => this.HasBeenSetToTrueThisTurn(FirstTimeWouldBeDealtDamage), () => Card.Title + " has already reduced damage this turn.", () => Card.Title + " has not yet reduced damage this turn.").Condition = (() => Card.IsInPlayAndHasGameText);
        }

        public override IEnumerator Play()
        {
            // For example, if the character card was hit earlier this turn and then this card is
            // played, the key is set and the reduction condition stays false for the rest of the
            // turn.
            if(this.HasBeenDealtDamageThisTurn(CharacterCard))
            {
                this.SetCardPropertyToTrueIfRealAction(FirstTimeWouldBeDealtDamage);
            }
            yield return null;
        }

        public override void AddTriggers()
        {
            // Both the unset key and the oncePerTurn flag are part of the trigger, and the
            // CanDealDamage check is part of its condition. The target filter limits the effect to
            // CharacterCard.
            this._reduceTrigger = AddReduceDamageTrigger((dd) => !this.HasBeenSetToTrueThisTurn(FirstTimeWouldBeDealtDamage) && dd.CanDealDamage, ReduceDamageResponse, (Card c) => c == this.CharacterCard, oncePerTurn: true);
        }

        private IEnumerator ReduceDamageResponse(DealDamageAction dd)
        {
            // The key is set before the reduction and heal run, so the condition already reads
            // false for any later damage this turn.
            this.SetCardPropertyToTrueIfRealAction(FirstTimeWouldBeDealtDamage);

            // The reduction equals dd.Amount, the whole pending damage. For example, 5 incoming
            // damage becomes 0.
            IEnumerator coroutine = base.ReduceDamage(dd, dd.Amount, this._reduceTrigger);
            IEnumerator gainHPCoroutine = this.GainHP(this.CharacterCard, 2);

            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
                yield return this.GameController.StartCoroutine(gainHPCoroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                this.GameController.ExhaustCoroutine(gainHPCoroutine);
                yield return null;
            }
        }
    }
}
