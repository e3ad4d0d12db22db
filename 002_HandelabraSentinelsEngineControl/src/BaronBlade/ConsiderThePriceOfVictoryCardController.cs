using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.BaronBlade
{
	public class ConsiderThePriceOfVictoryCardController : CardController
	{
        public ConsiderThePriceOfVictoryCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {            
        }

        /// <summary>
        /// Order matters: the discards happen before the journal count, so they add to X.
        /// </summary>
        public override IEnumerator Play()
        {
            //Each player discards 1 card.           
            var discardEverybodyCoroutine = EachPlayerDiscardsCards(1, 1);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(discardEverybodyCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(discardEverybodyCoroutine);
                yield return null;
            }

            //Baron Blade deals 2 Sonic damage to all hero targets.
            var dealDamageEnumerator = DealDamage(CharacterCard, card => card.IsHero, 2, DamageType.Sonic);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(dealDamageEnumerator);
            }
            else
            {
                GameController.ExhaustCoroutine(dealDamageEnumerator);
                yield return null;
            }

            //Discard X cards from the top of the villain deck, where X is the number of cards that the heroes discarded this turn.
            //get the journal entry for hero card discards this turn
            int count = GameController.Game.Journal.DiscardCardEntriesThisTurn().Where(m => m.IsDiscard && m.Card.IsHero).Count();
            var e = DiscardCardsFromTopOfDeck(this.TurnTakerController, count);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(e);
            }
            else
            {
                GameController.ExhaustCoroutine(e);
                yield return null;
            }
        }
    }
}
