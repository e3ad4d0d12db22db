using System;
using Handelabra.Sentinels.Engine.Controller;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.ProletariatTeam
{
	/// <summary>
	/// Leader of the team: while unflipped it shields itself by pushing non-psychic damage onto
	/// clones and attacks at end of turn; once flipped it only reshuffles a hero trash each start
	/// of turn.
	/// </summary>
	public class ProletariatTeamCharacterCardController : VillainTeamCharacterCardController
	{
		public ProletariatTeamCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 1);
		}

		public override void AddSideTriggers()
		{
			// Each side registers its own triggers, so flipping swaps the whole set rather than
			// adding to it.
			if (!Card.IsFlipped)
			{
				//When this character would be dealt non-psychic damage, that damage is redirected to the lowest HP Clone.
				AddSideTrigger(AddTrigger<DealDamageAction>((DealDamageAction dd) => dd.Target == CharacterCard && dd.DamageType != DamageType.Psychic, RedirectNonPsychicDamageResponse, TriggerType.RedirectDamage, TriggerTiming.Before));

				//At the end of this character's turn, this character deals the hero with the highest HP 2 Melee damage.
				AddSideTrigger(AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, p => DealDamageToHighestHP(CharacterCard, 1, (Card c) => c.IsHero, 2, DamageType.Melee), TriggerType.DealDamage));

				// The advanced and challenge triggers are only added on the front side, so a
				// flipped leader loses them too.
				if (TurnTaker.IsAdvanced)
				{
					//At the end of this character's turn, play the top card of this character's trash. (ADVANCED)
					AddSideTrigger(AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, p => PlayCardFromLocation(TurnTaker.Trash, "Proletariat", true), TriggerType.PlayCard));
				}

				if (TurnTaker.IsChallenge)
				{
					//Each Proletariat is Immune to Psychic damage (CHALLENGE)
					AddSideTrigger(AddImmuneToDamageTrigger((DealDamageAction dd) => dd.Target.IsProletariat && dd.DamageType == DamageType.Psychic));
				}
			}
			else
			{
				//Start of Turn (Other Side): Find the hero with the most cards in their trash and shuffle that trash into their deck.
				AddSideTrigger(AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, ShuffleHeroTrashResponse, TriggerType.ShuffleTrashIntoDeck));
			}
		}

		/// <summary>
		/// Redirects damage to one of the clones tied for lowest HP, letting the decision maker
		/// pick among ties.
		/// </summary>
		private IEnumerator RedirectNonPsychicDamageResponse(DealDamageAction dd)
		{
			// Lowest HP is found before any yield, so the candidate set reflects the board at the
			// moment the damage is about to land.
			IEnumerable<Card> lowest = FindAllTargetsWithLowestHitPoints((Card c) => c.IsClone, 1);
			yield return null;
			// With no clone left the damage is not redirected and hits the leader normally.
			if (lowest.Count() > 0)
			{
				IEnumerator coroutine = SelectTargetAndRedirectDamage(dd, (Card c) => lowest.Contains(c));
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

		/// <summary>
		/// Start-of-turn response for the flipped side: picks one hero by trash size and shuffles
		/// only that hero's trash.
		/// </summary>
		private IEnumerator ShuffleHeroTrashResponse(PhaseChangeAction phaseChange)
		{
			var storedResults = new List<TurnTaker>();

			//Find the hero with the most cards in their trash. If there's a tie, it will be broken by a decision.
			IEnumerator coroutine = FindHeroWithMostCardsInTrash(storedResults, 1, 1, null, null, true);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
			// Null when no hero qualifies, in which case nothing is shuffled.
			TurnTaker hero = storedResults.FirstOrDefault();

			if (hero != null)
			{
				coroutine = ShuffleTrashIntoDeck(hero);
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
}
