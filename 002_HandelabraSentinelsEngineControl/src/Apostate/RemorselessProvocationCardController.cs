/*
 * A one-shot card: the villain character card deals H - 1 infernal damage to the highest-HP hero,
 * then the top villain card is played. Each coroutine completes before the next starts, so the
 * damage always resolves first.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Apostate
{
    public class RemorselessProvocationCardController : CardController
    {
        public RemorselessProvocationCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowHeroTargetWithHighestHP(numberOfTargets: 1, ranking: 1);
        }

        public override IEnumerator Play()
        {
            // With H of 3, this is 2 infernal damage to one hero target.
            IEnumerator damage = DealDamageToHighestHP(CharacterCard, 1, (Card card) => card.IsHero, H-1, DamageType.Infernal, false);
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(damage);
            }
            else
            {
                this.GameController.ExhaustCoroutine(damage);
            }
            // The play comes only after the damage has fully resolved.
            IEnumerator play = PlayTopCardOfDeck(this.TurnTakerController, optional: false);
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(play);
            }
            else
            {
                this.GameController.ExhaustCoroutine(play);
            }
        }
    }
}
