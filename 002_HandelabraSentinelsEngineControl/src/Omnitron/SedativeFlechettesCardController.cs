/*
 * When played, has the character card deal H + 1 projectile damage to each hero target, then
 * destroys every hero ongoing card. Only the damage step requires the character card to be in play
 * with game text. The destruction block sits outside that check and runs either way. The damage
 * finishes before any ongoing card is destroyed.
 */
using System.Collections;
using System.Collections.Generic;

using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.Omnitron
{
    public class SedativeFlechettesCardController : CardController
    {
        public SedativeFlechettesCardController(Card card, TurnTakerController turnTakerController)
                : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            if (CharacterCard.IsInPlayAndHasGameText)
            {
                // Omnitron deals each hero target H + 1 projectile damage.
                IEnumerator coroutine = DealDamage(CharacterCard, (Card c) => c.IsHero, H + 1, DamageType.Projectile, false);

                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
            
            {
                //Destroy all hero ongoing cards.
                IEnumerator coroutine = DestroyCards(base.DecisionMaker, (Card c) => c.IsHero && c.IsOngoing);

                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
        yield break;
        }
    }
}
