using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.PikeIndustrialComplex
{
    /// <summary>
    /// Brings rats back from the environment trash. While it is in play, damage dealt by rats is
    /// increased by 1 and damage dealt to rats is reduced by 1.
    /// </summary>
    public class ExperimentalMutagenCardController : CardController
    {
        public ExperimentalMutagenCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            //Set the special string to display the number of cards in the Trash that would fit the criteria
            this.SpecialStringMaker.ShowNumberOfCardsAtLocation(this.TurnTaker.Trash, new LinqCardCriteria(c => c.IsRat, "rat"));
        }

        public override IEnumerator Play()
        {
            //Play the rat cards from the trash
            IEnumerator coroutine = PlayCards(DecisionMaker, (Card c) => c.IsRat && c.Location == TurnTaker.Trash, false, true, null, null, true, null, "rat cards in the environment trash");
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            yield return null;
        }

        public override void AddTriggers()
        {            
            //Whenever a Rat deals damage it deals an extra point of damage
            Func<DealDamageAction, bool> increaseDamageCriteria = (DealDamageAction dd) => dd.DamageSource.IsCard && dd.DamageSource.Card.IsRat;
            AddIncreaseDamageTrigger(increaseDamageCriteria, 1);

            //Whenever a rat would be dealt damage, it is reduced by 1.
            AddReduceDamageTrigger((Card c) => c.IsRat, 1);

            //Start of turn ~ Destroy this card if there are 2 or more rats in the Trash.
            Func<PhaseChangeAction, bool> extraCriteria = (PhaseChangeAction p) => TurnTaker.Trash.Cards.Where((Card c) => c.IsRat).Count() >= 2;
            AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DestroyThisCardResponse, Model.TriggerType.DestroyCard, extraCriteria);
        }
    }
}
