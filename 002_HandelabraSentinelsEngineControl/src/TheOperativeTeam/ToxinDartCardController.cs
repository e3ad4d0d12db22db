/*
 * When played, the team's character deals 2 toxic damage to the lowest-HP hero target. If damage
 * landed, the decision maker then destroys two hero ongoing cards in the play area of that
 * target's owner.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheOperativeTeam
{
	public class ToxinDartCardController : CardController
	{
		public ToxinDartCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{

		}

		public override IEnumerator Play()
		{
			// Select one target, they take 2 Toxic damage, lowest HP
			List<DealDamageAction> storedResults = new List<DealDamageAction>();
			IEnumerator coroutine = DealDamageToLowestHP(this.CharacterCard, 1, (Card c) => c.IsHero, 2, DamageType.Toxic, storedResults: storedResults);
			if(UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(coroutine);
			}
			else
			{
				this.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}

			//if damage was dealt to the hero target
			if (storedResults.FirstOrDefault() != null && WasDamageDealt(storedResults))
			{
				// Only the first stored action is used, matching the single target chosen.
				DealDamageAction card = storedResults.FirstOrDefault();
				Card heroTarget = card.Target;
				// Correct while the target survives. A destroyed target has already moved, so its
				// current location no longer names the play area it was in.
				Location targetLocation = heroTarget.Location;
				// Takes the last destroy entry for this card this turn. For example, a hero target
				// destroyed in its owner's play area and sent to the trash gives back that play
				// area, whose owner's ongoings are then chosen from.
				if (card.DidDestroyTarget)
				{
					//use the old location of the destroyed card
					DestroyCardJournalEntry jEntry = Journal.DestroyCardEntriesThisTurn().Where((DestroyCardJournalEntry dcj) => dcj.Card == heroTarget).LastOrDefault();
					// With no matching entry, the current location is kept.
					if (jEntry != null)
					{
						targetLocation = jEntry.OriginalLocation;
					}
				}
				//destroy 2 hero ongoing cards in the play area of that target's owner
				coroutine = SelectAndDestroyCards(DecisionMaker, new LinqCardCriteria((Card c) => c.IsHero && c.IsOngoing && c.IsInPlayAndHasGameText && c.Location.IsPlayAreaOf(targetLocation.OwnerTurnTaker), "hero ongoing"), 2);
				if(UseUnityCoroutines)
				{
					yield return this.GameController.StartCoroutine(coroutine);
				}
				else
				{
					this.GameController.ExhaustCoroutine(coroutine);
					yield return null;
				}
			}
		}

	}
}
