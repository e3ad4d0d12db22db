/*
 * Increases damage from the character card by 1 while at least one tool and at least one style
 * card are in play; the status text shows both counts.
 */
using System;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.MrFixer
{
    public class HarmonyCardController : CardController
    {
        public HarmonyCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria((Card c) => c.IsTool, "tool", true, false));
            SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria((Card c) => c.IsStyle, "style", true, false));
        }

        public override void AddTriggers()
        {
            // Both conditions are checked on every hit: if a tool is in play but no style card is,
            // there is no increase, and the cards may belong to anyone.
            AddIncreaseDamageTrigger((DealDamageAction dd) => dd.DamageSource.IsSameCard(CharacterCard) && GameController.FindCardsWhere((Card c) => c.IsInPlay && c.IsTool, true).Count() > 0 && GameController.FindCardsWhere((Card c) => c.IsInPlay && c.IsStyle, true).Count() > 0, 1);
        }
    }
}
