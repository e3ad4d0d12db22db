/*
 * At the start of its owner's turn, each player may draw a card. Before damage is dealt to this
 * card, a hero may discard a card, and that discard redirects the damage to a hero target that the
 * discarding hero's character card can see. The damage is redirected only when a card was actually
 * discarded and the damage is redirectable. If a discard was recorded but no card was discarded, a
 * message says the damage stays put.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.DokThorathCapital
{
    public class AbjectRefugeesCardController : CardController
    {
        public AbjectRefugeesCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {

        }

        public override void AddTriggers()
        {
            // The draw is optional for each player, and it runs only on this card's own turn.
            AddStartOfTurnTrigger(tt => tt == TurnTaker, p => EachPlayerDrawsACard(optional: true), TriggerType.DrawCard);

            // Before timing lets the response change the target ahead of resolution. The
            // CanDealDamage check skips damage that would not land anyway.
            base.AddTrigger<DealDamageAction>(dd => dd.Target == Card && dd.CanDealDamage,
                DiscardToRedirectResponse,
                new TriggerType[] { TriggerType.DiscardCard, TriggerType.RedirectDamage },
                TriggerTiming.Before);
        }

        private IEnumerator DiscardToRedirectResponse(DealDamageAction dd)
        {
            // The whole response runs only when IsRealAction reports true. Otherwise the damage
            // proceeds with no discard prompt.
            if (IsRealAction())
            {
                List<DiscardCardAction> storedResults = new List<DiscardCardAction>();
                SelectionType type = SelectionType.DiscardCard;
                // With unredirectable damage the player is still offered a discard, under a
                // selection type that marks it as having no redirect.
                if(!dd.IsRedirectable)
                {
                    type = SelectionType.DiscardCardsNoRedirect;
                }
                // The discard is optional, and its outcome lands in storedResults. Both later
                // branches read it.
                IEnumerator coroutine = SelectHeroToDiscardCard(DecisionMaker, true, true, false, storedResultsDiscard: storedResults, gameAction: dd, selectionType: type);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }

                if (DidDiscardCards(storedResults))
                {
                    if (dd.IsRedirectable)
                    {
                        CardSource heroCharacter;
                        // The first recorded discard identifies the hero whose character card is
                        // used for the visibility check below.
                        HeroTurnTakerController discarder = storedResults.FirstOrDefault().HeroTurnTakerController;
                        // A hero with several character cards uses its first one as the source,
                        // since no single CharacterCardController applies.
                        if (discarder.HasMultipleCharacterCards)
                        {
                            heroCharacter = FindCardController(discarder.CharacterCards.First()).GetCardSource();
                        }
                        else
                        {
                            heroCharacter = discarder.CharacterCardController.GetCardSource();
                        }

                        // Only hero cards visible to that character card may receive the
                        // redirected damage.
                        coroutine = SelectTargetAndRedirectDamage(dd, c => c.IsHero && GameController.IsCardVisibleToCardSource(c, heroCharacter));
                    }
                }
                else if (storedResults.FirstOrDefault() != null)
                {
                    // Reached when a hero was selected but no card was discarded. If no hero was
                    // selected at all, storedResults is empty and no message is sent.
                    coroutine = SendMessage(storedResults.First().HeroTurnTakerController.Name + " did not discard a card, so the damage to Abject Refugees is not redirected.", Priority.High, null, true);
                }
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
            yield break;
        }
    }
}
