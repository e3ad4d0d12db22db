/*
 * This is the huge form's power and incapacitated abilities. The power deals 2 sonic damage to
 * every non-hero target. It then deals 0 sonic damage to every hero target, but only while the
 * character card is not flipped. The incapacitated abilities are chosen by index: 0 lets one
 * player play a card, 1 destroys a chosen environment card, and 2 makes this card a target until
 * the start of its owner's next turn. Any other index does nothing.
 */
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.SkyScraper
{
    public class SkyScraperHugeCharacterCardController : HeroCharacterCardController
    {
        public SkyScraperHugeCharacterCardController(Model.Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {

        }

        public override IEnumerator UsePower(int index = 0)
        {
            //Deal 2 sonic damage to all non-hero targets.
            IEnumerator coroutine = DealDamage(Card, c => !c.IsHero, 2, Model.DamageType.Sonic);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            // The check reads the hero's CharacterCard rather than Card, so the flipped state of
            // the main character card decides whether the second damage happens.
            if(!base.CharacterCard.IsFlipped)
            {
                // The amount is 0, and the damage is aimed only at hero targets, the reverse of
                // the first filter.
                coroutine = base.DealDamage(Card, c => c.IsHero, 0, Model.DamageType.Sonic);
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

        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            switch (index)
            {
                case 0:
                    //One player may play a card.
                    IEnumerator playCard = SelectHeroToPlayCard(DecisionMaker, false, true);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(playCard);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(playCard);
                        yield return null;
                    }
                    break;
                case 1:
                    //Destroy an environment card.
                    IEnumerator destroyEnvironment = SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria(c => c.IsEnvironment, "environment"));
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(destroyEnvironment);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(destroyEnvironment);
                        yield return null;
                    }
                    break;
                case 2:
                    //Until the start of your next turn, this card is a target.
                    Model.MakeTargetStatusEffect effect = new Model.MakeTargetStatusEffect(1, true);
                    // The effect applies only to this card.
                    effect.CardsToMakeTargets.IsSpecificCard = Card;
                    // The effect expires at the start of this turn taker's next turn, so it lasts
                    // through the turns of the other players.
                    effect.UntilStartOfNextTurn(TurnTaker);
                    IEnumerator addStatus = AddStatusEffect(effect, true);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(addStatus);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(addStatus);
                        yield return null;
                    }
                    break;
            }
            yield break;
        }
    }
}
