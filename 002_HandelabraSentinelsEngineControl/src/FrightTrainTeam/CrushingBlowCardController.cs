/*
 * When played, this card has the villain character card deal the hero target with the highest HP 4
 * melee damage. The constructor registers a special string so that target is shown before the card
 * resolves.
 */
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.FrightTrainTeam
{
    public class CrushingBlowCardController : CardController
    {
        public CrushingBlowCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // Useful to see what the dealt damage will be.
            this.SpecialStringMaker.ShowHeroTargetWithHighestHP();
        }

        public override IEnumerator Play()
        {
            IEnumerator coroutine = DealDamageToHighestHP(CharacterCard, 1, (Card c) => c.IsHero, 4, DamageType.Melee);
            // In Unity mode the started coroutine is yielded; otherwise the damage runs to
            // completion at once and null is yielded.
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
