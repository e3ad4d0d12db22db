/*
 * Treasure whose power lets the hero holding it pick one of their character cards and restore 2 HP
 * to it. TreasureCardController works out which hero holds the card and calls TreasurePower; this
 * class only supplies the effect.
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
    public class IdolOfAnputCardController : TreasureCardController
    {
        public IdolOfAnputCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }
        public override void AddTriggers()
        {
            // Registers only the inherited trigger that moves the card when a trial is destroyed;
            // the override adds nothing of its own.
            base.AddTriggers();
        }
        protected override IEnumerator TreasurePower(TurnTaker hero)
        {
            List<Card> storedCharacter = new List<Card>();
            // FindCharacterCard writes its pick into storedCharacter, which is read only after the
            // coroutine has finished.
            IEnumerator coroutine = FindCharacterCard(hero, SelectionType.GainHP, storedCharacter);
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
            // If no character was stored, no HP is gained and the power ends without effect.
            if (selectedCharacter != null)
            {
                coroutine = GainHP(selectedCharacter, 2);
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
