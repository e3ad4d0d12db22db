/*
 * Shows a one-shot card: when played, the owner's character card deals 2 energy damage to the
 * cards matched by IsHero, and then each player discards cards. Each step's coroutine is either
 * yielded to the engine in Unity mode or run to completion with ExhaustCoroutine, so the discards
 * never begin before the damage has fully resolved.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.CitizenDawn
{
    public class BlindingBlastCardController : CardController
    {
        public BlindingBlastCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {

        }

        public override IEnumerator Play()
        {
            IEnumerator dealDamageE = DealDamage(CharacterCard, (Card c) => c.IsHero, 2, DamageType.Energy);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(dealDamageE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(dealDamageE);
                yield return null;
            }
            // Both arguments are 2, so the count is fixed at 2 whichever bound each argument sets.
            IEnumerator discardE = EachPlayerDiscardsCards(2, 2);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(discardE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(discardE);
                yield return null;
            }
        }
    }
}
