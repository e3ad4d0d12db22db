/*
 * Each successful draw of a hero card makes the top villain card play. When this card is
 * destroyed, it plays Condemnation from the villain trash. The constructor's special string
 * reports whether Condemnation is in the trash, which tells whether the destroy trigger has a card
 * to find.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Apostate
{
    public class TomeOfTheUnknowableCardController : CardController
    {
        public TomeOfTheUnknowableCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowIfElseSpecialString(
                () => base.TurnTaker.Trash.Cards.Any((Card c) => c.Identifier == "Condemnation"),
                () => "Condemnation is in the villain trash.",
                () => "Condemnation is not in the villain trash."
                );
        }

        public override void AddTriggers()
        {
            // Short-circuit order means DrawnCard is only read after the draw is confirmed
            // successful and a card was actually drawn.
            Func<DrawCardAction, bool> heroAction = (DrawCardAction d) => d.IsSuccessful && d.DidDrawCard && d.DrawnCard.IsHero;
            AddTrigger(heroAction, PlayTheTopCardOfTheVillainDeckWithMessageResponse, TriggerType.PlayCard, TriggerTiming.After, ActionDescription.Unspecified, false, true);
            // This fires when this card is destroyed, running GetCondemnation.
            AddWhenDestroyedTrigger(GetCondemnation, TriggerType.PlayCard);
        }

        private IEnumerator GetCondemnation(DestroyCardAction d)
        {
            // Only the trash is searched for the Condemnation identifier.
            IEnumerator play = PlayCardFromLocation(this.TurnTaker.Trash, "Condemnation", true);
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(play);
            }
            else
            {
                this.GameController.ExhaustCoroutine(play);
            }
            yield break;
        }
    }
}
