/*
 * Implements four Legacy hero cards. Three act when played, and one works only through a trigger.
 * Bolster Allies has players draw, Flying Smash and Thokk deal melee damage from Legacy's
 * character card, and Thokk also draws. Surge of Strength raises any damage that card deals by 1.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Legacy
{
    // Bolster Allies
    public class BolsterAlliesCardController : CardController
    {
        public BolsterAlliesCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            // Only hero turn takers whose hero is neither incapacitated nor out of the game are
            // selected to draw.
            IEnumerator drawCardsE = EachPlayerDrawsACard((HeroTurnTaker t) => t.IsHero && !t.ToHero().IsIncapacitatedOrOutOfGame);
            // Under Unity the coroutine is awaited; otherwise it is run to completion and a null
            // is yielded to keep the method an iterator.
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(drawCardsE);
            }
            else
            {
                GameController.ExhaustCoroutine(drawCardsE);
                yield return null;
            }
        }
    }

    // Flying Smash
    public class FlyingSmashCardController : CardController
    {
        public FlyingSmashCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }
        
        public override IEnumerator Play()
        {
            // [Rider 3 & 4]
            IEnumerator coroutine;

            // "Legacy deals up to 3 melee damage to three different targets."            
            coroutine = base.SelectTargetsAndDealDamage(CharacterCard, 3, DamageType.Melee, 3, false, 0);
            // Legacy's character card is the damage source, so Surge of Strength's increase
            // applies to each hit.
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
    }

    // Thokk
    public class ThokkCardController : CardController
    {
		public ThokkCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }
		
		public override IEnumerator Play()
		{
			// "[Rider 1]"
			IEnumerator dealDamage = base.SelectTargetAndDealDamage(CharacterCard, 3, DamageType.Melee);
			// Both coroutines are built up front but run in order, so the damage fully resolves
			// before the card is drawn.
			IEnumerator drawCard = base.DrawCard();

			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(dealDamage);
				yield return GameController.StartCoroutine(drawCard);
			}
			else
			{
				GameController.ExhaustCoroutine(dealDamage);
				GameController.ExhaustCoroutine(drawCard);
				yield return null;
			}
		}
    }

    // Surge of Strength
    public class SurgeOfStrengthCardController : CardController
    {
        public SurgeOfStrengthCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

		public override void AddTriggers()
		{
			// Adds 1 to any damage whose source is Legacy's character card. For example, Thokk's 3
			// melee damage becomes 4.
			AddIncreaseDamageTrigger((DealDamageAction dd) => dd.DamageSource.IsSameCard(CharacterCard), 1);
		}
    }
}
