/*
 * Title granted to a target entering play, whether that arrives as a target entering play or as a
 * card entering play that is a target. Its holder then takes 1 less damage.
 */
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.KaargraWarfang
{
    public class TitleStonejawCardController : TitleCardController<EntersPlayAction>
    {
        public TitleStonejawCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            base.GameActionCriteria = (EntersPlayAction t) => t is TargetEntersPlayAction || (t is CardEntersPlayAction && ((CardEntersPlayAction)t).CardEnteringPlay.IsTarget);
            // Each entry action names a single card, so the list holds at most one candidate and
            // no choice is prompted.
            base.TitleGrantedToWhom = delegate (EntersPlayAction action, List<Card> list)
            {
                if (action is TargetEntersPlayAction)
                {
                    list.Add(((TargetEntersPlayAction)action).TargetEnteringPlay);
                }
                else if (action is CardEntersPlayAction)
                {
                    list.Add(((CardEntersPlayAction)action).CardEnteringPlay);
                }
                return this.DoNothing();
            };
        }

        protected override void AddTitleGrantedTriggers()
        {
            base.AddReduceDamageTrigger((Card c) => c == this.GetCardThisCardIsBelow() , 1);
        }
    }
}
