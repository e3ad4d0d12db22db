/*
 * When played, the character card deals 3 melee damage to each hero target in the play area that
 * holds LivingPaycheck. Then this card's owner shuffles its trash back into its deck.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.GreazerTeam
{
    public class GroovyMovesCardController : CardController
    {
        public GroovyMovesCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            // IsHero also matches non-character hero targets here, whereas the character's
            // end-of-turn damage hits only hero character cards.
            IEnumerator coroutine = DealDamage(CharacterCard, (Card c) => c.IsHero && c.Location.IsPlayAreaOf(FindCard("LivingPaycheck").Location.OwnerTurnTaker), 3, DamageType.Melee);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            // The shuffle runs after the damage, whatever the damage did.
            coroutine = ShuffleTrashIntoDeck(TurnTaker);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
        }
    }
}
