/*
 * Base controller for character cards. It keeps a list of the triggers that belong to the current
 * side, so that all of them can be removed together. It also keeps a keyed table of triggers that
 * are registered at most once. AddTriggers only calls AddSideTriggers, which subclasses override
 * to build their side's triggers, and RemoveSideTriggers later unregisters that list and empties
 * it.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class CharacterCardController : CardController
    {
        protected List<ITrigger> FlipTriggers = new List<ITrigger>();
        protected List<ITrigger> SideTriggers = new List<ITrigger>();
        protected Dictionary<string, ITrigger> OneTimeTriggers = new Dictionary<string, ITrigger>();
        protected bool AddedFlipTriggers = false;
        public CharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            OneTimeTriggers = new Dictionary<string, ITrigger>();
        }

        /// <summary>
        /// Every character card reports a flipped side, whatever the card is.
        /// </summary>
        public override bool HasFlippedSide
        {
            get
            {
                return true;
            }
        }

        public override void AddTriggers()
        {
            AddSideTriggers();
        }

        public virtual void AddSideTriggers()
        {
        }

        public override IEnumerator Play()
        {
            yield return null;
        }

        public virtual IEnumerator UseIncapacitatedAbility(int index)
        {
            Log.Warning(string.Format("Empty implementation of CardController.UseIncapacitatedAbility: {0}", Card.Definition.Identifier));
            yield return null;
        }

        /// <summary>
        /// Each listed trigger goes through RemoveTrigger, and then the list is cleared so that the
        /// next side starts with an empty set.
        /// </summary>
        public void RemoveSideTriggers()
        {
            foreach (ITrigger trigger in SideTriggers)
            {
                RemoveTrigger(trigger);
            }

            SideTriggers.Clear();
        }

        /// <summary>
        /// The trigger is only recorded in SideTriggers; this method does not call AddTrigger for
        /// it.
        /// </summary>
        protected void AddSideTrigger(ITrigger trigger)
        {
            SideTriggers.Add(trigger);
        }

        protected void AddSideTriggers(IEnumerable<ITrigger> triggers)
        {
            foreach (ITrigger trigger in triggers)
            {
                AddSideTrigger(trigger);
            }
        }

        /// <summary>
        /// The first call for an identifier registers the trigger and stores what AddTrigger
        /// returns. Any later call with the same identifier is ignored, even if it passes a
        /// different trigger.
        /// </summary>
        protected void AddTriggerOnce(string identifier, ITrigger trigger)
        {
            if (!OneTimeTriggers.ContainsKey(identifier))
            {
                OneTimeTriggers.Add(identifier, AddTrigger(trigger));
            }
        }
    }
}
