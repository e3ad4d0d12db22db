/*
 * Implements a card that, at the end of the villain turn, has Ambuscade deal 3 fire damage to
 * every hero target.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.Ambuscade
{
    public class ExplosiveLauncherCardController : CardController
    {
        public ExplosiveLauncherCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        /// <summary>
        /// Entering play has no effect, because all damage comes from the end-of-turn trigger.
        /// </summary>
        public override IEnumerator Play()
        {
            yield return null;
        }

        public override void AddTriggers()
        {
            // At the end of the villain turn, Ambuscade deals each hero target 3 fire damage.
            AddDealDamageAtEndOfTurnTrigger(this.TurnTaker, this.CharacterCard, c => c.IsHero, TargetType.All, 3, DamageType.Fire);
        }
    }
}
