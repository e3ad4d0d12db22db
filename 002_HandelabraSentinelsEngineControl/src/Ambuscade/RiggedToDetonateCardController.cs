/*
 * Trap whose detonation has the character card deal H energy damage to the one hero target with
 * the highest HP; placing and discarding the trap come from TrapCardController.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Ambuscade
{
    public class RiggedToDetonateCardController : TrapCardController
    {
        public RiggedToDetonateCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            base.SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 1);
        }

        //Deals 1 hero target with the highest HP H energy damage.
        public override IEnumerator DealTrapDamage()
        {
            // Damage equals Game.H itself, e.g. H = 4 gives 4 energy damage.
            int damage = Game.H;

            IEnumerator e = base.DealDamageToHighestHP(this.CharacterCard, 1, (Card card) => card.IsHero, damage, DamageType.Energy);
            // With Unity coroutines the damage runs through the controller; otherwise it is run to
            // completion at once and a single null is yielded.
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(e);
            }
            else
            {
                this.GameController.ExhaustCoroutine(e);
                yield return null;
            }

            yield break;
        }
    }
}
