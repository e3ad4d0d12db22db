/*
 * One-shot effect in two steps. First the decision maker returns one hero card that is ongoing or
 * equipment to the top of its deck. Then the villain character card deals 3 melee damage to the
 * hero target ranked second lowest HP.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.ErmineTeam
{
    public class HeavyHitterCardController : CardController
    {
        public HeavyHitterCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // Shows the target the damage step will hit; for example, with hero targets at 4, 9
            // and 15 HP, the 9 HP target is shown and later takes 3.
            SpecialStringMaker.ShowHeroTargetWithLowestHP(2);
        }

        public override IEnumerator Play()
        {
            // The count of 1 and the criteria mean a single hero card qualifies if it is ongoing,
            // equipment, or both.
            IEnumerator coroutine = SelectAndReturnCardsToTopOfDeck(this.DecisionMaker, new int?(1), new LinqCardCriteria((Card c) => c.IsHero && (c.IsOngoing || IsEquipment(c)), "hero ongoing or equipment", true));
            if (this.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            // Then, this villain deals the hero target with the second lowest hp 3 melee damage.
            coroutine = DealDamageToLowestHP(CharacterCard, 2, (c) => c.IsHero, 3, DamageType.Melee);
            // The damage waits for the return step to finish, so a returned equipment card no
            // longer affects this hit.
            if (UseUnityCoroutines)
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
