/*
 * Treasure whose power has one of the holding hero's character cards deal 2 infernal damage to a
 * target chosen by the player. The base TreasureCardController resolves the holding hero from the
 * card's location before it calls TreasurePower.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.TombOfAnubis
{
    public class RodOfAnubisCardController : TreasureCardController
    {
        public RodOfAnubisCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }
        public override void AddTriggers()
        {
            base.AddTriggers();
        }
        protected override IEnumerator TreasurePower(TurnTaker hero)
        {
            List<Card> storedCharacter = new List<Card>();
            // The character found here becomes the damage source, not the target; the
            // HeroToDealDamage selection type labels that choice.
            IEnumerator coroutine = FindCharacterCard(hero, SelectionType.HeroToDealDamage, storedCharacter);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            Card selectedCharacter = storedCharacter.FirstOrDefault();
            if (selectedCharacter != null)
            {
                // The damage target is picked in a second decision inside
                // SelectTargetAndDealDamage, separate from the choice of source above.
                coroutine = SelectTargetAndDealDamage(selectedCharacter, 2, DamageType.Infernal);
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
