/*
 * When played, The Operative, if in play and unflipped, deals the highest-HP hero character 4
 * melee damage, and then The Chairman's side deals the highest-HP hero character 3 melee damage.
 * The second target is chosen only after the first damage resolves, so it can differ. For example,
 * with heroes at 20 and 18 HP, a hit for 4 leaves 16 and 18, so the 3 damage goes to the hero at
 * 18.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheChairman
{
    public class UndividedAttentionCardController : ChairmanOperativeCardController
    {
        public UndividedAttentionCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
			SpecialStringMaker.ShowHeroCharacterCardWithHighestHP();
		}

		public override IEnumerator Play()
		{
			//The Operative deals the hero with the highest HP 4 melee damage.
			if(TheOperativeCharacterCard.IsInPlayAndHasGameText && !TheOperativeCharacterCard.IsFlipped)
			{
				// The count of 1 limits the damage to a single highest-HP hero character.
				IEnumerator highestDamage = DealDamageToHighestHP(TheOperativeCharacterCard, 1, (Card c) => c.IsHeroCharacterCard, 4, DamageType.Melee);
				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(highestDamage);
				}
                else
                {
					GameController.ExhaustCoroutine(highestDamage);
					yield return null;
                }
			}
			//The Chairman deals the hero with the highest HP 3 melee damage.
			if(CharacterCard.IsInPlayAndHasGameText)
			{
				// The damage source is TheChairmanCharacterCard, while the check above reads
				// CharacterCard.
				IEnumerator highestDamage = DealDamageToHighestHP(TheChairmanCharacterCard, 1, (Card c) => c.IsHeroCharacterCard, 3, DamageType.Melee);
				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(highestDamage);
				}
                else
                {
					GameController.ExhaustCoroutine(highestDamage);
					yield return null;
                }
			}
		}
	}
}
