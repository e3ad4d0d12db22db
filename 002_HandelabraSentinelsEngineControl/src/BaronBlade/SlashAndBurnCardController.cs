/*
 * One-shot villain card that first asks the game whether the villain character can deal damage. If
 * nothing stops it, the character deals H melee damage to the lowest-HP hero target and H+2 Fire
 * damage to the highest-HP hero target. Otherwise a message names the card that prevented the
 * damage. The constructor's special strings show both targets in advance.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.BaronBlade
{
	public class SlashAndBurnCardController : CardController
	{
        public SlashAndBurnCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowHeroTargetWithLowestHP(1, 1);
            SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 1);
        }

        public override IEnumerator Play()
		{
            // A null result means no card blocks the damage; a non-null result carries the
            // blocking card, which is used in the message below.
            CardSource cardThatImmunizesCharacter = GameController.CanDealDamage(CharacterCard, true, GetCardSource());
            if (cardThatImmunizesCharacter == null)
            {
                //Baron Blade deals {H} melee damage to the hero target with the lowest HP.
                IEnumerator meleeDamageCoroutine = DealDamageToLowestHP(CharacterCard, 1, (Card c) => c.IsHero, H, DamageType.Melee, false, false, null, 1);
                //and {H + 2} fire damage to the hero target with the highest HP.
                IEnumerator fireDamageCoroutine = DealDamageToHighestHP(CharacterCard, 1, (Card c) => c.IsHero, H + 2, DamageType.Fire, false, false, null, 1);
                // Melee resolves before fire in both branches; e.g. with H at 3, the lowest-HP
                // hero target takes 3 melee and then the highest-HP one takes 5 fire.
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(meleeDamageCoroutine);
                    yield return GameController.StartCoroutine(fireDamageCoroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(meleeDamageCoroutine);
                    GameController.ExhaustCoroutine(fireDamageCoroutine);
                    yield return null;
                }
            }
            else
            {
                // The message names the preventing card and passes it along with the action. No
                // damage is dealt in this branch.
                IEnumerator immunizeMessageCoroutine = GameController.SendMessageAction(cardThatImmunizesCharacter.Card.Title + " prevented " + CharacterCard.Title + " from dealing damage.", Priority.Medium, GetCardSource(), new Card[] { cardThatImmunizesCharacter.Card }, true);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(immunizeMessageCoroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(immunizeMessageCoroutine);
                    yield return null;
                }
            }
		}
    }
}
