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
    /// Environment card that makes Equipment count as magma crystals and, each turn, burns every
    /// target and destroys Equipment by Magmarian count.
    /// </summary>
    public class FieryCrystallizationCardController : CardController
    {
        /// <summary>
        /// Registering in the ModifiesKeywords list is what lets the engine consult this
        /// controller's keyword overrides for other cards.
        /// </summary>
        public FieryCrystallizationCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            //keyword helpers are used everywhere, so add ourselves to the game state for easier searching later
            AddThisCardControllerToList(CardControllerListType.ModifiesKeywords);

            //show the magmarian in play with the highest hp, which will deal the damage
            SpecialStringMaker.ShowHighestHP(1, null, new LinqCardCriteria((Card c) => c.IsInPlay && c.IsMagmarian, "magmarian")
                                                        , null);

            //show number of magmarian in play
            SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria((Card c) => c.IsMagmarian, "magmarian"));
        }

        //Keywords, mechanically, are fairly easy to fiddle with.
        //The two most common instances of keyword logic are adding a keyword under certain circumstances,

        //and counting keywords in play (they are represented as text in a Card's JSON).
        //We cannot modify JSON in the way I'd like without it requiring more work,
        //so let's add 'magma crystal' to Equipment.
        public override bool AskIfCardContainsKeyword(Card card, string keyword, bool evenIfUnderCard = false, bool evenIfFaceDown = false)
        {
            //if we are asking if equipment has magma crystal keyword, mechanically speaking, it does
            if (keyword == "magma crystal" && IsEquipment(card))
                return true;

            //and still return the underlying checks, this is important, since this very powerful keyword system is used a lot
            return base.AskIfCardContainsKeyword(card, keyword, evenIfUnderCard, evenIfFaceDown);
        }

        //Next half of keyword controlling is AddtionalKeywords
        //This is essentially the same as AskIfCardContainsKeyword, but with a difference.
        //We can add keywords!
        public override IEnumerable<string> AskForCardAdditionalKeywords(Card card)
        {
            //only the first copy of this card in play adds the keyword, so it is not added more than once
            if (IsEquipment(card) && IsFirstOrOnlyCopyOfThisCardInPlay())
                return new string[] { "magma crystal" };

            //otherwise return the default behavior of unmodified keywords
            return base.AskForCardAdditionalKeywords(card);
        }

        /// <summary>
        /// Damage and destruction both scale with the Magmarian count at the moment each step runs.
        /// </summary>
        public override void AddTriggers()
        {
            //At the start of your turn, the Magmarian with the highest HP deals each target {H} Heat damage,
            //where {H} is the number of Magmarians in play. Then, select {H} Equipment cards to destroy.
            AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, FieryCrystallizationResponse, new [] { TriggerType.DealDamage, TriggerType.DestroyCard });
        }

        #region Fiery Crystallization Implementation
        /// <summary>
        /// Re-counted on each call, so Magmarians destroyed by the damage step lower the number of
        /// Equipment destroyed afterwards.
        /// </summary>
        private int NumberOfMagmarians()
        {
            return FindCardsWhere(c => c.IsMagmarian && c.IsInPlay).Count();
        }
        /// <summary>
        /// With no Magmarian found, neither damage nor destruction happens.
        /// </summary>
        private IEnumerator FieryCrystallizationResponse(PhaseChangeAction action)
        {
            //consider some empty cards as results to use later/pass around
            List<Card> storedResults = new List<Card>();

            //find the target with the highest hp
            IEnumerator coroutine = FindTargetWithHighestHitPoints(1, (Card c) => c.IsMagmarian, storedResults, null, false);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
            }

            //if someone has the high hp
            if (storedResults.Count() > 0)
            {
                //they deal each target {H} heat damage where {H} is number of magmarians
                Card target = storedResults.FirstOrDefault();
                // Every target, the source itself included, takes damage equal to the Magmarians
                // in play; with three in play each takes 3 Fire.
                coroutine = DealDamage(target, (Card c) => c.IsTarget, (Card c) => NumberOfMagmarians(), DamageType.Fire);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                }

                //next, destroy {H} equipment
                coroutine = SelectAndDestroyCards(DecisionMaker, new LinqCardCriteria((Card c) => IsEquipment(c), "equipment"), null, false, null, NumberOfMagmarians);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                }

            }
            yield break;
        }
        #endregion
    }
}
