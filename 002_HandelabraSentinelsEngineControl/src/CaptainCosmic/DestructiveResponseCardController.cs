/*
 * Ongoing card that, the first time each turn a construct is destroyed, lets the hero character
 * card deal 1 energy damage to up to 3 targets. Two triggers lead to the same response and share a
 * per-turn property. One fires on destroy actions. The other fires on constructs played by the
 * card with identifier SustainedInfluence, and the destroy trigger skips destructions linked to
 * that same card.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.CaptainCosmic
{
	public class DestructiveResponseCardController : CardController
	{
		private const string FirstTimeConstructCardDestroyed = "FirstTimeConstructCardDestroyed";

		public DestructiveResponseCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
			// The status line is shown only while this card is in play with game text.
			SpecialStringMaker.ShowIfElseSpecialString(delegate
			{
				return !HasBeenSetToTrueThisTurn("FirstTimeConstructCardDestroyed");
			}, () => Card.Title + " has not yet taken effect this turn.", () => Card.Title + " has already taken effect this turn.").Condition = () => Card.IsInPlayAndHasGameText;
		}

		public override void AddTriggers()
		{
			// A destruction whose after-destroyed actions include a SustainedInfluence controller
			// is skipped here. WasCardDestroyed must also be true, so a destruction that did not
			// take place does not use up the turn's effect.
			AddTrigger<DestroyCardAction>((DestroyCardAction d) => !d.AfterDestroyedActions.Values.Any((CardController cc) => cc.Card.Identifier == "SustainedInfluence") && d.CardToDestroy.Card.IsConstruct && !HasBeenSetToTrueThisTurn("FirstTimeConstructCardDestroyed") && d.WasCardDestroyed, DealDamageResponse, TriggerType.DealDamage, TriggerTiming.After);
			// CardSource is checked for null before its card identifier is read, because a play
			// may have no source card.
			AddTrigger((PlayCardAction p) => p.CardSource != null && p.CardSource.Card.Identifier == "SustainedInfluence" && p.CardToPlay.IsConstruct && !HasBeenSetToTrueThisTurn("FirstTimeConstructCardDestroyed"), DealDamageResponse, TriggerType.DealDamage, TriggerTiming.After);
		}

		private IEnumerator DealDamageResponse(GameAction d)
		{
			// The property is set before the damage, so neither trigger fires again this turn.
			SetCardPropertyToTrueIfRealAction("FirstTimeConstructCardDestroyed");
			IEnumerator coroutine = SelectTargetsAndDealDamage(CharacterCard, 1, DamageType.Energy, 3, false, 0);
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
	}
}
