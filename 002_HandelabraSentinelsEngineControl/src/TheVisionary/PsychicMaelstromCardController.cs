/*
 * Deals psychic damage from this hero's character card to non-hero cards when played.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.TheVisionary
{
    public class PsychicMaelstromCardController : CardController
    {
        public PsychicMaelstromCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            // The predicate excludes only hero cards, so anything not a hero card, villain or
            // environment alike, is picked for 2 psychic damage.
            IEnumerator coroutine = base.DealDamage(this.CharacterCard, (Card card) => !card.IsHero, 2, DamageType.Psychic);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            yield break;
        }
    }
}
