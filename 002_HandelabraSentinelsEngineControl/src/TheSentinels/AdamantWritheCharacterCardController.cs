/*
 * Gives a Sentinels hero character a power that sets up a one-use status effect. The next time a
 * non-hero target is destroyed, the hero player may send it to the bottom of its owner's deck
 * instead of its usual destination. When the effect fires, it calls
 * MoveItToTheBottomOfItsDeckResponse by name, passing the hero chosen when the power was used.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.TheSentinels
{
    public class AdamantWritheCharacterCardController : SentinelHeroCharacterCardController
    {
        public AdamantWritheCharacterCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator UsePower(int index = 0)
        {
            // If this turn taker isn't a hero, hero stays null and heroName falls back to the card
            // title for the effect text.
            HeroTurnTaker hero = null;
            string heroName;
            
            if (TurnTaker.IsHero)
            {
                hero = TurnTaker.ToHero();
                heroName = TurnTaker.Name;
            }
            else
            {
                heroName = Card.Title;
            }

            // The next non-hero target KO'd may be moved to the bottom of its deck.
            var status = new WhenCardIsDestroyedStatusEffect(
                this.CardWithoutReplacements,
                nameof(MoveItToTheBottomOfItsDeckResponse),
                "The next time a non-hero target is destroyed, " + heroName + " may move it to the bottom of its deck.",
                new TriggerType[] { TriggerType.MoveCard },
                hero, // The writhe player gets to make this optional move decision.
                Card
            );
            status.CardDestroyedCriteria.IsHero = false; // Must be a non-hero.
            status.CardDestroyedCriteria.IsTarget = true; // Must be a target.
            // The effect does not stack with another copy of itself.
            status.CanEffectStack = false;
            status.PostDestroyDestinationMustBeChangeable = true; // Flag to allow the effect to change the destination.
            // The effect is used up by the first qualifying destruction.
            status.NumberOfUses = 1;

            IEnumerator coroutine = AddStatusEffect(status);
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

        /// <summary>
        /// This runs when the status effect fires. It does nothing if the destroyed card's
        /// destination can no longer be changed.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = false)]
        public IEnumerator MoveItToTheBottomOfItsDeckResponse(DestroyCardAction d, HeroTurnTaker hero, StatusEffect effect)
        {
            if (d.PostDestroyDestinationCanBeChanged)
            {
                List<YesNoCardDecision> storedResults = new List<YesNoCardDecision>();
                HeroTurnTakerController hero_controller = null;

                if (hero != null)
                {
                    hero_controller = base.FindHeroTurnTakerController(hero);
                }

                // The hero player is asked, with the destroyed card shown, whether to move it to
                // the bottom of its deck.
                IEnumerator yesNo = base.MakeYesNoCardDecision(hero_controller, SelectionType.MoveCardOnBottomOfDeck, d.CardToDestroy.Card, storedResults: storedResults);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(yesNo);
                }
                else
                {
                    GameController.ExhaustCoroutine(yesNo);
                    yield return null;
                }

                if (base.DidPlayerAnswerYes(storedResults))
                {
                    // This sends the destroyed card to its owner's deck and records the yes
                    // decision with the change.
                    d.SetPostDestroyDestination(d.CardToDestroy.Card.Owner.Deck, true, storedResults.CastEnumerable<YesNoCardDecision, IDecision>(), false, false, false, base.GetCardSource());
                }
            }
        }
    }
}
