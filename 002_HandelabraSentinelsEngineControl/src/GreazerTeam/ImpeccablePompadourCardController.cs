/*
 * A card that cannot be destroyed, because its controller is listed as making cards indestructible
 * and it answers yes for itself. When it is damaged while its HP is above 0, it sets off 2 melee
 * counter damage. At the start of its owner's turn, if its HP has fallen below 1, the team's
 * character card deals itself 3 psychic damage and this card's HP is reset to 4.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.GreazerTeam
{
    public class ImpeccablePompadourCardController : CardController
    {
        public ImpeccablePompadourCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            AddThisCardControllerToList(CardControllerListType.MakesIndestructible);
        }
        public override void AddTriggers()
        {
            // Checking HP before the hit means a hit on this card at 0 or less HP causes no
            // counter damage.
            this.AddCounterDamageTrigger((DealDamageAction dd) => dd.Target == this.Card && dd.TargetHitPointsBeforeBeingDealtDamage > 0, () => this.Card, () => this.CharacterCard, false, 2, DamageType.Melee, null, true);
            // HitPoints can be null; only a card with a value below 1 sets off the response.
            this.AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker && this.Card.HitPoints.HasValue && this.Card.HitPoints.Value < 1, StartOfTurnPompadourResponse, new TriggerType[]
            {
                TriggerType.DealDamage,
                TriggerType.GainHP
            });
        }
        public override bool AskIfCardIsIndestructible(Card card)
        {
            // Only this card is indestructible, which lets it stay in play at 0 or less HP until
            // the start-of-turn reset.
            return card == base.Card;
        }
        private IEnumerator StartOfTurnPompadourResponse(PhaseChangeAction p)
        {
            IEnumerator coroutine = this.DealDamage(this.CharacterCard, this.CharacterCard, 3, DamageType.Psychic);
            if (this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            // The reset follows the self-damage whatever that damage did. A card at -2 HP makes
            // the character take 3 psychic damage and then goes back to 4.
            coroutine = this.SetHP(this.Card, 4);
            if (this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
        }
    }
}
