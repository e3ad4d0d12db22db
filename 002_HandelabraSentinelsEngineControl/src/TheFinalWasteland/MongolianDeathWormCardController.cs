/*
 * Card behaviour for a creature that, at the start of its own turn, finds the two highest-HP
 * targets other than itself and deals them 3 melee and 3 toxic damage, then moves itself into its
 * deck and shuffles. The constructor's special string shows the same target ranking to players.
 * Each engine coroutine runs through Unity's StartCoroutine or through ExhaustCoroutine, depending
 * on UseUnityCoroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller.TheFinalWasteland;

namespace Handelabra.Sentinels.Engine.Controller.TheFinalWasteland
{
	public class MongolianDeathWormCardController : CardController
	{
		public MongolianDeathWormCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
			// Shows the top two HP targets, excluding this card, matching the search made in the
			// response below.
			base.SpecialStringMaker.ShowHighestHP(1, () => 2, new LinqCardCriteria((Card c) => c != Card, "other than Mongolian Death Worm", false, true, "target", "targets"), null);
		}
		public override void AddTriggers()
		{
			//At the start of the environment turn, this card deals 1 target with the highest HP 3 melee damage
			//and 1 target with the highest HP 3 toxic damage, then shuffle this card into its deck.
			base.AddStartOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, new Func<PhaseChangeAction, IEnumerator>(this.DealDamageAndShuffleIntoDeckResponse), new TriggerType[]
			{
				TriggerType.DealDamage,
				TriggerType.MoveCard,
                TriggerType.ShuffleDeck
			}, null);
		}
		private IEnumerator DealDamageAndShuffleIntoDeckResponse(PhaseChangeAction phase)
		{
			// The two damage instances are built with no target; the same list goes to the
			// highest-HP search and is then dealt to the chosen cards.
			List<DealDamageAction> damageInfo = new List<DealDamageAction>();
			damageInfo.Add(new DealDamageAction(GetCardSource(null), new DamageSource(base.GameController, base.Card), null, 3, DamageType.Melee, false, null, null, null, false));
			damageInfo.Add(new DealDamageAction(GetCardSource(null), new DamageSource(base.GameController, base.Card), null, 3, DamageType.Toxic, false, null, null, null, false));
			// Filled by the search with the chosen cards; the damage step below hits only cards in
			// this list.
			List<Card> storedResults = new List<Card>();
			//select 2 targets with highest HP, other than this card
            IEnumerator e = base.FindTargetsWithHighestHitPoints(1, 2, (Card c) => c != Card, storedResults, null, damageInfo);
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(e);
			}
			else
			{
				base.GameController.ExhaustCoroutine(e);
				yield return null;
			}
			//deal the damage to both targets
			e = base.DealMultipleInstancesOfDamage(damageInfo, (Card c) => storedResults.Contains(c), null, null, null);

			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(e);
			}
			else
			{
				base.GameController.ExhaustCoroutine(e);
				yield return null;
			}
            //finally, move this to the deck and shuffle.
            e = MoveCard(Card, TurnTaker.Deck, false, false, false, true, true, null, null, null, false, false, false);
            // Created here but run after the move in both branches below, so the card is already
            // in the deck when it is shuffled.
            IEnumerator shuffle = ShuffleDeck(DecisionMaker, TurnTaker);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(e);
                yield return base.GameController.StartCoroutine(shuffle);
            }
            else
            {
                base.GameController.ExhaustCoroutine(e);
                base.GameController.ExhaustCoroutine(shuffle);
                yield return null;
            }
			yield break;
		}
	}
}
