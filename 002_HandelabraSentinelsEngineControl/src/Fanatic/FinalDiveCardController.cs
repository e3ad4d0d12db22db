/*
 * Destroys one chosen non-character target with 4 or fewer HP and then lets Fanatic deal
 * projectile damage to a selected target equal to the destroyed card's HP before destruction.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.Fanatic
{
    public class FinalDiveCardController : CardController
    {
        public FinalDiveCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            // The criteria reads HitPoints.Value and keeps cards whose HP is not above 4; e.g.
            // destroying a 3-HP target makes X = 3, so Fanatic deals 3 projectile damage. If
            // nothing is destroyed, only the message is shown.
            IEnumerator e = this.DestroyTargetAndPerformActionBasedOnHitPointsOfTargetBeforeItWasDestroyed(
                new LinqCardCriteria((Card c) => !c.IsCharacter && !(c.HitPoints.Value > 4), "non-character targets with 4 or fewer HP"), 
                (int X) => this.SelectTargetAndDealDamage(this.CharacterCard, X, DamageType.Projectile),
                this.Card.Title + " did not destroy a target, so no damage will be dealt.");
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
