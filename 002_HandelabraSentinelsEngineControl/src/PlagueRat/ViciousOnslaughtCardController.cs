/*
 * Strikes the weakest hero twice: the villain character deals 2 melee and 2 toxic damage to the
 * single hero target with the lowest HP, as two separate damage instances.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine;

namespace Handelabra.Sentinels.Engine.Controller.PlagueRat
{
    public class ViciousOnslaughtCardController : CardController
    {
        public ViciousOnslaughtCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
			SpecialStringMaker.ShowHeroTargetWithLowestHP();
		} //contructor

		public override IEnumerator Play()
        {
			List<DealDamageAction> damages = new List<DealDamageAction>();
			// The target is left null because these actions are only templates; the target info
			// passed below picks the one lowest-HP hero target, and both instances, listed melee
			// first, go to it.
			damages.Add(new DealDamageAction(GetCardSource(), new DamageSource(GameController, CharacterCard), null, 2, DamageType.Melee));
			damages.Add(new DealDamageAction(GetCardSource(), new DamageSource(GameController, CharacterCard), null, 2, DamageType.Toxic));

			//2 melee damage and 2 toxic damage to the hero target with the lowest HP.
			IEnumerator lowest = DealMultipleInstancesOfDamage(damages, (Card c) => c.IsHero, new TargetInfo(HighestLowestHP.LowestHP, 1, 1, new LinqCardCriteria((Card card) => card.IsHero, "the hero target with the lowest HP")));

			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(lowest);
			}
			else
			{
				GameController.ExhaustCoroutine(lowest);
				yield return null;
			}

		} //Play()
    } //class
}
