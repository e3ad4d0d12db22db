using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Magmaria
{
    /// <summary>
    /// Villain card that burns a hero at the end of its turn and may then move itself into that
    /// hero's hand.
    /// </summary>
    public class SmolderingCrystalCardController : CardController
    {
        public SmolderingCrystalCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {

        }

		/// <summary>
		/// Refusing play from hand means a copy carried into a hero's hand by the trigger below
		/// cannot be played from there.
		/// </summary>
		public override bool CanBePlayedFromLocation()
		{
			return !Card.Location.IsHand;
		}

		public override void AddTriggers()
        {
            //At the end of your turn, {SmolderingCrystal} deals 3 Heat damage to a hero.
            //If they take damage this way, they may put {SmolderingCrystal} into their hand.
            AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, SmolderingCrystalResponse, new TriggerType[] { TriggerType.DealDamage, TriggerType.MoveCard });
        }

        /// <summary>
        /// Only the first damage result is read, so exactly one hero is considered for the move
        /// even if the selection stored more.
        /// </summary>
        private IEnumerator SmolderingCrystalResponse(PhaseChangeAction action)
        {
            //create a list for the result
            List<DealDamageAction> results = new List<DealDamageAction>();

            //{SmolderingCrystal} deals 3 Heat damage to a hero.
            IEnumerator coroutine = SelectTargetAndDealDamage(base.Card, 3, DamageType.Fire, true, false, (Card c) => c.IsHeroCharacterCard, storedResults: results);
            // The card text says Heat, but the damage dealt is DamageType.Fire, so fire immunity
            // and fire modifiers apply to it.
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
            }

            //if some damage occured
            if (results.Count() > 0)
            {
                //get the result of the damage
                DealDamageAction result = results.FirstOrDefault();

                //get the hero that took the damage
                Card hero = result.Target;

                //if the damage happened the hero exists the hero is not dead
                if (result.DidDealDamage && hero != null && hero.IsHeroCharacterCard && !hero.IsIncapacitatedOrOutOfGame)
                {
                    //stored answers feom decision maker
                    List<YesNoCardDecision> yesOrNo = new List<YesNoCardDecision>();

                    //ask the hero if they want to move the smoldering crystal to their hand
                    coroutine = base.MakeYesNoCardDecision(base.FindHeroTurnTakerController(hero.Owner.ToHero()), SelectionType.MoveCardToHand, base.Card, storedResults: yesOrNo);
                    // The decision goes to the controller of the damaged hero's owner, not the
                    // villain's decision maker.
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(coroutine);
                    }

                    //we got an answer
                    if (yesOrNo.Count > 0)
                    {
                        //if that answer was yes
                        bool? yes = yesOrNo.FirstOrDefault().Answer;
                        // A null answer, such as a skipped decision, counts as no and leaves the
                        // card in play.
                        if (yes == true)
                        {
                            //move us to the heroes hand
                            coroutine = base.MoveCard(Card, hero.Owner.ToHero().Hand);
                            if (UseUnityCoroutines)
                            {
                                yield return GameController.StartCoroutine(coroutine);
                            }
                            else
                            {
                                GameController.ExhaustCoroutine(coroutine);
                            }
                        }
                    }
                }
            }

            yield break;
        }
    }
}
