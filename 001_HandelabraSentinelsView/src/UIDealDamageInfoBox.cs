/*
 * Fills a small panel describing one damage action: the damage-type sprite, the amount, and small
 * card views of the source and the target placed in their containers. UIDecisionDialog
 * instantiates it and calls ConfigureWithAction once per shown decision.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.View
{
    public class UIDealDamageInfoBox : MonoBehaviour
    {
        #region Fields

        public UIPanel Panel;

        public UISprite DamageTypeSprite;

        public UILabel DamageAmountLabel;

        public UIWidget SourceContainer;

        public UIWidget TargetContainer;

        #endregion

        #region Methods

        /// <summary>
        /// The sprite name is the DamageType enum name, so the atlas needs a sprite per damage type
        /// name.
        /// </summary>
        public void ConfigureWithAction(DealDamageAction action)
        {
            // Set sprite
            DamageTypeSprite.spriteName = action.DamageType.ToString();

            // Set damage amount
            DamageAmountLabel.text = action.Amount.ToString();

            // Place UICard into source container
            if (action.DamageSource != null)
            {
                // Get source card
                Card sourceCard = action.DamageSource.Card;
                // overrideFlipped stays null when the source has a card. When it has none, the
                // last of the turn taker's cards is used and the flag is forced to true. The flag
                // is passed both as a plain bool, which is false when null, and as the nullable
                // override.
                bool? overrideFlipped = null;
                if (sourceCard == null)
                {
                    sourceCard = action.DamageSource.TurnTaker.GetAllCards(true).Last();  // last card is usually the character card
                    overrideFlipped = true;
                }

                // Create UICardView for source
                UICardViewFactory.CreateCard(sourceCard, UICardViewFactory.CardType.SmallCard, SourceContainer.gameObject, true, true, overrideFlipped.GetValueOrDefault(), false, false, overrideFlipped);
            }

            // Place UICard into target container
            if (action.Target != null)
            {
                // Create UICardView for target
                UICardViewFactory.CreateCard(action.Target, UICardViewFactory.CardType.SmallCard, TargetContainer.gameObject);
            }
        }

        #endregion
    }
}
