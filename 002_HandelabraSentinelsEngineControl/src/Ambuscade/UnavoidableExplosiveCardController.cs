/*
 * Trap whose detonation has the character card deal H − 1 energy damage to every hero target
 * rather than a single one; the rest of the trap behavior comes from TrapCardController.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Ambuscade
{
    public class UnavoidableExplosiveCardController : TrapCardController
    {
        public UnavoidableExplosiveCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        //Deals each hero target H - 1 energy damage.
        public override IEnumerator DealTrapDamage()
        {
            // E.g. H = 3 gives 2 damage to each hero target; H = 1 gives 0.
            int damage = Game.H - 1;

            IEnumerator e = DealDamage(this.CharacterCard, (Card c) => c.IsHero, damage, DamageType.Energy);
            if (UseUnityCoroutines)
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
