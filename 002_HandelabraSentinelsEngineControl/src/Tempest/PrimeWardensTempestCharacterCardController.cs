/*
 * Hero character card. Its power lets the player play up to 3 cards from hand, and each card
 * played this way makes the environment deal this character 3 lightning damage. A trigger added
 * before the plays and removed after them limits that damage to the power's own plays. The
 * incapacitated abilities are: a chosen hero draws a card, destroy an ongoing card, or play a card
 * from a villain or environment trash.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Tempest
{
    public class PrimeWardensTempestCharacterCardController : HeroCharacterCardController
    {
        public PrimeWardensTempestCharacterCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {

        }

        public override IEnumerator UsePower(int index = 0)
        {
            // The trigger fires after a play only when it belongs to this turn taker controller,
            // the card was really played, and the card source is this controller. For example,
            // playing 2 cards makes it fire twice, for 6 lightning damage in all.
            ITrigger damageTrigger = base.AddTrigger<PlayCardAction>((PlayCardAction p) => p.TurnTakerController == base.TurnTakerController && p.WasCardPlayed && p.CardSource.CardController == this, (PlayCardAction p) => base.DealDamage(base.FindEnvironment().TurnTaker, base.Card, 3, DamageType.Lightning), Model.TriggerType.DealDamage, TriggerTiming.After, ActionDescription.Unspecified, false, true, null, false, null, null);

            List<PlayCardAction> playedCards = new List<PlayCardAction>();
            // 3 is the most cards and new int?(0) the least, so the player may stop early or play
            // none.
            IEnumerator coroutine = base.SelectAndPlayCardsFromHand(base.DecisionMaker, 3, false, new int?(0), null, false, playedCards);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            // This must come after the play coroutine has finished; removing it here keeps later
            // plays from causing damage.
            base.RemoveTrigger(damageTrigger, false);
            yield break;
        }

        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            switch (index)
            {
                case 0:
                    // Case 0: a hero chosen by the player draws a card.
                    IEnumerator coroutine = SelectHeroToDrawCard(this.HeroTurnTakerController, false, true, false, null, null, null);
                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(coroutine);
                        yield return null;
                    }

                    break;
                case 1:
                    // Case 1: the criteria matches any ongoing card, hero or villain.
                    IEnumerator destroyOngoingCoroutine = SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria((Handelabra.Sentinels.Engine.Model.Card c) => c.IsOngoing, "ongoing", true, false, null, null), false, null);
                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(destroyOngoingCoroutine);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(destroyOngoingCoroutine);
                        yield return null;
                    }

                    break;
                case 2:
                    {
                        // This word only shapes the message, as in "There are no cards in the
                        // villain nor the environment trashes." The card filter always accepts
                        // villain-owned or environment trashes.
                        string trash = IsVillain(this.TurnTaker) ? "hero" : "villain";
                        IEnumerator playFromTrashCoroutine = SelectAndPlayCard(base.DecisionMaker, (Handelabra.Sentinels.Engine.Model.Card c) => c.Location.IsTrash && (IsVillain(c.Location.OwnerTurnTaker) || c.Location.IsEnvironment), false, true, "There are no cards in the " + trash + " nor the environment trashes.");
                        if (base.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(playFromTrashCoroutine);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(playFromTrashCoroutine);
                            yield return null;
                        }

                        break;
                    }
            }
            // A final null is yielded after every case, including an index that matches no case.
            yield return null;
        }
    }
}
