/*
 * Drives the base character card. Its power has the card deal 1 projectile damage to cards
 * matching !IsHero. Three incapacitated abilities are picked by index. Index 0 has a hero use a
 * power. Index 1 makes hero character cards immune to a chosen damage type until this turn taker's
 * next turn starts. Index 2 moves an ongoing card from a hero trash to its owner's hand.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Tempest
{
    public class TempestCharacterCardController : HeroCharacterCardController
    {
        public TempestCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {

        }

        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            switch (index)
            {
                case 0:
                    // The hero turn taker controller makes the choice of which hero uses a power.
                    IEnumerator usePowerE = SelectHeroToUsePower(HeroTurnTakerController);
                    if (UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(usePowerE);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(usePowerE);
                        yield return null;
                    }
                    break;
                case 1:
                    // SelectDamageType fills this list, and it is read right after that call
                    // completes.
                    List<SelectDamageTypeDecision> storedResults = new List<SelectDamageTypeDecision>();
                    IEnumerator select = SelectDamageType(HeroTurnTakerController, storedResults);
                    if (UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(select);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(select);
                        yield return null;
                    }
                    // The first decision's SelectedDamageType is null when no type was chosen. In
                    // that case no effect is added.
                    DamageType? damageType = storedResults.First().SelectedDamageType;
                    if (damageType != null)
                    {
                        // For example, choosing Lightning makes every hero character card immune
                        // to lightning until this turn taker's next turn begins.
                        ImmuneToDamageStatusEffect immune = new ImmuneToDamageStatusEffect();
                        immune.DamageTypeCriteria.AddType(damageType.Value);
                        immune.TargetCriteria.IsHeroCharacterCard = true;
                        immune.UntilStartOfNextTurn(TurnTaker);
                        IEnumerator applyE = AddStatusEffect(immune);
                        if (UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(applyE);
                        }
                        else
                        {
                            this.GameController.ExhaustCoroutine(applyE);
                            yield return null;
                        }
                    }
                    break;

                case 2:
                    List<SelectCardDecision> results = new List<SelectCardDecision>();
                    // Cards qualify only when they are ongoing, in a trash, and in a location
                    // whose IsHero is true.
                    IEnumerator e = SelectCard(this.HeroTurnTakerController, SelectionType.MoveCardToHandFromTrash, new LinqCardCriteria((Card c) => c.IsOngoing && c.IsInTrash && c.Location.IsHero, "ongoing cards in a player's trash", false), results, false);
                    if (UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(e);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(e);
                        yield return null;
                    }
                    // The move happens only when a decision completed with a card. Otherwise the
                    // ability ends with nothing moved.
                    if (results.Any((SelectCardDecision d) => d.Completed && d.SelectedCard != null))
                    {
                        Card card = results.FirstOrDefault().SelectedCard;
                        // The hand comes from the trash's owner, so the card goes back to the
                        // player it came from, not necessarily this hero.
                        Location hand = card.Location.OwnerTurnTaker.ToHero().Hand;
                        e = MoveCard(card, hand, false, false, false, true);
                        if (UseUnityCoroutines)
                        {
                            yield return this.GameController.StartCoroutine(e);
                            break;
                        }
                        else
                        {
                            this.GameController.ExhaustCoroutine(e);
                            yield return null;
                        }
                    }
                    break;
            }
            yield break;
        }



        public override IEnumerator UsePower(int index = 0)
        {
            // The damage source is base.Card, this character card itself.
            IEnumerator dealDamageE = DealDamage(base.Card, (Card card) => !card.IsHero, 1, DamageType.Projectile);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(dealDamageE);
            }
            else
            {
                this.GameController.ExhaustCoroutine(dealDamageE);
                yield return null;
            }
            yield break;
        }
    }
}
