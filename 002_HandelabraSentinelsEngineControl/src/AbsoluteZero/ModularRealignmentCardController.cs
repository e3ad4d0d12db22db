/*
 * A one-shot play moves an equipment card from the hero's trash to either the play area or the
 * hand. The character card then deals itself 1 fire and 1 cold damage. The constructor's special
 * string shows how many equipment cards lie in this turn taker's trash.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;



namespace Handelabra.Sentinels.Engine.Controller.AbsoluteZero
{
    public class ModularRealignmentCardController : CardController
    {
        public ModularRealignmentCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            base.SpecialStringMaker.ShowNumberOfCardsAtLocation(this.TurnTaker.Trash, new LinqCardCriteria((Card c) => this.IsEquipment(c), "equipment"));
        }

        public override IEnumerator Play()
        {
            // Only cards passing IsEquipment are offered. The two MoveCardDestination entries give
            // the choice between putting the card into play and taking it into hand.
            IEnumerator e = base.SelectCardFromLocationAndMoveIt(this.HeroTurnTakerController, this.HeroTurnTakerController.HeroTurnTaker.Trash, new LinqCardCriteria((Card c) => this.IsEquipment(c), "equipment"), new MoveCardDestination[2]
            {
                new MoveCardDestination(this.HeroTurnTakerController.HeroTurnTaker.PlayArea, false, false, false),
                new MoveCardDestination(this.HeroTurnTakerController.HeroTurnTaker.Hand, false, false, false)
            }, true, true, false, false, false, null, false, false, null, false, false, null);

            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(e);
            }
            else
            {
                this.GameController.ExhaustCoroutine(e);
            }

            // The self-damage below runs whatever the move step did. Both enumerators are built
            // before either runs, and fire resolves before cold, each as its own instance of 1.
            IEnumerator selfFireDamageE = this.DealDamage(this.CharacterCard, this.CharacterCard, 1, DamageType.Fire);
            IEnumerator selfColdDamageE = this.DealDamage(this.CharacterCard, this.CharacterCard, 1, DamageType.Cold);

            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(selfFireDamageE);
                yield return this.GameController.StartCoroutine(selfColdDamageE);
            }
            else
            {
                this.GameController.ExhaustCoroutine(selfFireDamageE);
                this.GameController.ExhaustCoroutine(selfColdDamageE);
                yield return null;
            }
            yield break;
        }
    }
}
