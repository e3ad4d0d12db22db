using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Ambuscade
{
    /// <summary>
    /// One-shot that damages the strongest hero target, refills the deck from the trash and chains
    /// into another villain play.
    /// </summary>
    public class RunAndGunCardController : CardController
    {
        public RunAndGunCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 1);
        }

        public override IEnumerator Play()
        {
            //Play(), when it comes out, it deals 1 hero target with the highest HP 2 projectile damage.
            IEnumerator damageE = base.DealDamageToHighestHP(this.CharacterCard, 1, (Card c) => c.IsHero, 2, DamageType.Projectile);

            //Then, the trash is shuffled into the deck, and the top card of the villain deck is played.
            IEnumerator shuffleTrashE = base.ShuffleTrashIntoDeck(this.TurnTaker);
            // Built after the shuffle is created but run after it finishes, so the played card can
            // come from the cards just returned to the deck.
            IEnumerator playVillainCardE = base.PlayTheTopCardOfTheVillainDeckResponse(null);

            // The three steps must run in this order; playing before the shuffle would draw from
            // the unshuffled deck.
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(damageE);
                yield return this.GameController.StartCoroutine(shuffleTrashE);
                yield return this.GameController.StartCoroutine(playVillainCardE);
            }
            else
            {
                this.GameController.ExhaustCoroutine(damageE);
                this.GameController.ExhaustCoroutine(shuffleTrashE);
                this.GameController.ExhaustCoroutine(playVillainCardE);
                yield return null;
            }
            yield break;
        }
    }
}
