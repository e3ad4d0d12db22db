/*
 * Lets the players pay cards to bring back an incapacitated hero at the end of its owner's turn.
 * Every player may discard any number of cards, including none, and the total is compared with H
 * plus two. If the total meets that threshold and a hero is incapacitated but not out of the game,
 * a hero is chosen and unincapacitated. The revived hero then cannot deal damage to environment
 * targets until this card leaves play. Any other outcome only logs a message, and nothing is
 * logged when nobody discarded and nobody is incapacitated.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.TheTempleOfZhuLong
{
    public class RitesOfRevivalCardController : CardController
	{
		
		public RitesOfRevivalCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
			
		}

        public override void AddTriggers()
        {
            base.AddEndOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, new Func<PhaseChangeAction, IEnumerator>(this.DiscardToReviveResponse), new TriggerType[]
            {
                TriggerType.DiscardCard,
                TriggerType.FlipCard
            });
        }


        private IEnumerator DiscardToReviveResponse(PhaseChangeAction a) {
            //discard 0 or more cards.

            List<DiscardCardAction> discarded = new List<DiscardCardAction>();
            {
                // The results land in discarded, and GetNumberOfCardsDiscarded below totals them
                // across all players.
                IEnumerator disc = EachPlayerDiscardsCards(0, null, discarded, true, 0, true);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(disc);
                }
                else
                {
                    GameController.ExhaustCoroutine(disc);
                    yield return null;
                }
            }

            int cards = GetNumberOfCardsDiscarded(discarded);
            // Only heroes that are incapacitated and not out of the game count, so a hero who is
            // out of the game cannot make this true.
            bool incapHeroes = FindTurnTakersWhere(tt => tt.IsHero && tt.ToHero().IsIncapacitated && !tt.ToHero().IsOutOfGame).Count() > 0;
            // The threshold follows H. For example, when H is 4, six or more discarded cards reach
            // this branch, while five fall through to the short-total message.
            if (cards >= (H + 2)) {
                // Cards discarded with nobody to revive are still gone; only a message is sent
                // before the response ends.
                if (!incapHeroes)
                {
                    IEnumerator sendMessage = SendMessage("Heroes discarded " + cards + " cards, however there are no incapaciated heroes to revive!", Priority.High);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(sendMessage);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(sendMessage);
                        yield return null;
                    }
                    yield break;
                }
                
                List<UnincapacitateHeroAction> unincapacitateResults = new List<UnincapacitateHeroAction>();
                {
                    IEnumerator unincapacitate = SelectAndUnincapacitateHero(DecisionMaker, 8, 2, unincapacitateResults);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(unincapacitate);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(unincapacitate);
                        yield return null;
                    }
                }

                // This is null when no hero was actually unincapacitated, in which case no status
                // effect is added.
                CardController unincapped = GetUnincapacitatedHero(unincapacitateResults);
                // The effect lasts until this card leaves play, so it is added only while this
                // card is still in play with game text.
                if (unincapped != null && Card.IsInPlayAndHasGameText)
                {
                    var cannotDealDamageEffect = new CannotDealDamageStatusEffect();
                    // The source is the revived hero's CardWithoutReplacements and the targets are
                    // environment cards, so only that hero's damage to the environment is blocked.
                    cannotDealDamageEffect.SourceCriteria.IsSpecificCard = unincapped.CardWithoutReplacements;
                    cannotDealDamageEffect.TargetCriteria.IsEnvironment = true;
                    cannotDealDamageEffect.UntilCardLeavesPlay(Card);

                    IEnumerator addStatus = AddStatusEffect(cannotDealDamageEffect);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(addStatus);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(addStatus);
                        yield return null;
                    }
                }

            }
            else if (incapHeroes || cards > 0)
            {
                // This runs when the total falls short. For example, with 0 discards and one
                // incapacitated hero, the default text is kept; with 3 discards, the count-based
                // text replaces it.
                string message = "Heroes did not discard any cards, so no heroes will be revived.";
                if (cards > 0)
                {
                    message = ("Heroes only discarded " + cards + " " + cards.ToString_CardOrCards() + ", so no heroes will be revived.");
                }
                IEnumerator sendMessage = SendMessage(message, Priority.High);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(sendMessage);
                }
                else
                {
                    GameController.ExhaustCoroutine(sendMessage);
                    yield return null;
                }
            }
            
            yield break;
        }
	}
}
