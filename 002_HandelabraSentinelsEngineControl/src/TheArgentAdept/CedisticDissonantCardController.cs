/*
 * A song card. Its perform ability destroys an instrument and then, only if that worked, another
 * card that is neither a character nor a one-shot. Its accompany ability discards two cards and
 * then draws three.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheArgentAdept
{
    public class CedisticDissonantCardController : SongCardController
    {
        public CedisticDissonantCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator ActivatePerform()
        {
            // The first destruction fills this list, so DidDestroyCard can tell whether the second
            // destruction may happen.
            List<DestroyCardAction> storedResults = new List<DestroyCardAction>();
            IEnumerator coroutine = this.SelectAndDestroyCard(base.DecisionMaker, new LinqCardCriteria((Card c) => c.IsInstrument, "instrument", true, false, null, null), false, storedResults);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            // If no instrument was destroyed, for example because none was in play, the second
            // destruction is skipped entirely.
            if (this.DidDestroyCard(storedResults))
            {
                // Character cards and one-shots are excluded. No results are stored because
                // nothing later depends on them.
                coroutine = this.SelectAndDestroyCard(base.DecisionMaker, new LinqCardCriteria((Card c) => !c.IsCharacter && !c.IsOneShot, "non-character", true, false, null, null), false, null);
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

        public override IEnumerator ActivateAccompany()
        {
            // Discarding first means the three cards drawn next cannot be chosen for the discard.
            IEnumerator coroutine = this.SelectAndDiscardCards(base.DecisionMaker, new int?(2), false, null, null, false, null, null, null, SelectionType.DiscardCard, null);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            // When two cards are discarded, the hand ends one larger: 4 cards become 2, then 5.
            coroutine = this.DrawCards(base.DecisionMaker, 3, false, false, null, true, null);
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
