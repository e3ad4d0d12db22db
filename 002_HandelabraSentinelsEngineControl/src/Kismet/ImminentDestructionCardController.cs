using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.Kismet
{
    /// <summary>
    /// One-shot card that trades environment cards for hero damage.
    /// </summary>
    public class ImminentDestructionCardController : CardController
    {
        public ImminentDestructionCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            //Destroy any number of Environment cards, then Kismet deals each hero target X + 1 projectile damage, where X is the number of Environment cards destroyed this way.
			IEnumerator coroutine = DestroyCardsAndDoActionBasedOnNumberOfCardsDestroyed(DecisionMaker, new LinqCardCriteria((Card c) => c.IsEnvironment), X =>
            {
                return DealDamage(CharacterCard, (Card c) => c.IsHero, X + 1, DamageType.Projectile);
            });
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
				yield break;
			}
			GameController.ExhaustCoroutine(coroutine);
			yield break;
        }
    }
}
