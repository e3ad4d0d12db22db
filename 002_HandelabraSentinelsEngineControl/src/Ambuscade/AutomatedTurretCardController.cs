/*
 * Implements a Device that deals 2 projectile damage at the end of the villain turn, with itself
 * as the source, to the hero target with the highest HP.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.Ambuscade
{
    public class AutomatedTurretCardController : CardController
    {
        public AutomatedTurretCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // The special string shows the target that the end-of-turn trigger will pick.
            SpecialStringMaker.ShowHeroTargetWithHighestHP();
        }

        public override IEnumerator Play()
        {
            yield return null;
        }

        public override void AddTriggers()
        {
            // The damage source is this card, not Ambuscade's character card.
            AddDealDamageAtEndOfTurnTrigger(this.TurnTaker, this.Card, c => c.IsHero, TargetType.HighestHP, 2, DamageType.Projectile);
        }
    }
}
