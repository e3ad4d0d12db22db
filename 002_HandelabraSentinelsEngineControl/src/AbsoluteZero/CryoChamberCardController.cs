/*
 * Models an Absolute Zero card that changes how damage to the character card is modified while it
 * is in play. Its power hurts the character with fire and then destroys this card.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.AbsoluteZero
{
    public class CryoChamberCardController : CardController
    {
        public CryoChamberCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) { }

        public override void AddTriggers()
        {
            // Cold damage aimed at the character card is increased by 1; for example, 2 cold
            // becomes 3.
            AddIncreaseDamageTrigger((DealDamageAction dealDamage) => dealDamage.Target == CharacterCard && dealDamage.DamageType == DamageType.Cold, 1);
            // Fire damage dealt to the character card is reduced by 1.
            AddReduceDamageTrigger((DealDamageAction dd) => dd.DamageType == DamageType.Fire, 1, null, (Card c) => c == CharacterCard);
        }

        public override IEnumerator UsePower(int index = 0)
        {
            // The damage resolves before the destruction, so this card's own fire reduction can
            // still apply. Absent other modifiers, 5 fire becomes 4.
            IEnumerator dealDamageE = DealDamage(CharacterCard, CharacterCard, 5, DamageType.Fire);
            IEnumerator destroyE = DestroyCard(Card);

            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(dealDamageE);
                yield return GameController.StartCoroutine(destroyE);
            }
            else
            {
                GameController.ExhaustCoroutine(dealDamageE);
                GameController.ExhaustCoroutine(destroyE);
                yield return null;
            }
        }
    }
}
