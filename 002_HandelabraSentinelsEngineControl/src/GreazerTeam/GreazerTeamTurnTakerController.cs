/*
 * Sets up the team at game start. It first puts LivingPaycheck into play and shuffles the deck,
 * with the card's own placement rule choosing a hero play area. If the card did land in a hero
 * play area, the team's character card takes on the nemesis identifiers of the hero character
 * cards there. It then puts ImpeccablePompadour into play and shuffles again. The identifiers
 * depend on where LivingPaycheck ended up, so that step has to follow its placement.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.GreazerTeam
{
    public class GreazerTeamTurnTakerController : TurnTakerController
    {
        public GreazerTeamTurnTakerController(TurnTaker turnTaker, GameController gameController)
            : base(turnTaker, gameController)
        {
        }

        public override IEnumerator StartGame()
        {
            IEnumerator coroutine = PutCardIntoPlay_ShuffleDeck("LivingPaycheck");
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            // Looks the card up again now that it has moved, because its location is only settled
            // after the put-into-play coroutine has finished.
            Card paycheck = GameController.FindCard("LivingPaycheck");
            if(paycheck != null && paycheck.Location.IsHeroPlayAreaRecursive)
            {
                // Flattens every identifier of every hero character card in that location and
                // removes duplicates. Two characters that both list the same identifier give it
                // once.
                IEnumerable<string> identifiers = (from c1 in paycheck.Location.Cards where c1.IsHeroCharacterCard from c2 in c1.NemesisIdentifiers select c2).Distinct();
                coroutine = GameController.UpdateNemesisIdentifiers(CharacterCardController, identifiers, CharacterCardController.GetCardSource());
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
            coroutine = PutCardIntoPlay_ShuffleDeck("ImpeccablePompadour");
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
