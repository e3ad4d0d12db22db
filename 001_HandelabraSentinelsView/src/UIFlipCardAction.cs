/*
 * Animates a card flip. When the card is now flipped, it first starts an extra cue:
 * KaargraWarfangCharacter plays its sound, and GuiseCharacter plays an effect named from its promo
 * identifier or identifier. The flip animation is awaited; the cues are not.
 */
namespace Handelabra.Sentinels.View
{
    using System.Collections;

    using UnityEngine;

    using Card = Engine.Model.Card;
    using FlipCardAction = Engine.Controller.FlipCardAction;
    using TurnTaker = Engine.Model.TurnTaker;

    public class UIFlipCardAction : UIGameAction
    {
        public override bool ImplementsDidApplyActionChanges
        {
            get { return true; }
        }
        
        public override IEnumerator DidApplyActionChanges()
        {
            var action = this.gameAction as FlipCardAction;
            Card card = action.CardToFlip.Card;
            TurnTaker turnTaker = action.CardToFlip.TurnTaker;

            if (card.IsFlipped)
            {
                if (card.Identifier == "KaargraWarfangCharacter")
                {
                    EffectsHelper.PlayEffect(GameConstants.BloodswornKaargraFlipSoundID);
                }
                else if (card.Identifier == "GuiseCharacter")
                {
                    // An identifier X selects the effect XIncapacitated, for both promo and
                    // regular identifiers.
                    string identifier = card.PromoIdentifierOrIdentifier;
                    StartCoroutine(EffectsHelper.PlayGuiseEffect(identifier + "Incapacitated", 1f));
                }
            }

            // ToFaceDown is passed through so the animation turns the card the right way.
            yield return StartCoroutine(PerformFlipAnimation(card, turnTaker, action.ToFaceDown));
        }
    }
}
