/*
 * A trigger on phase changes whose firing test is built in the constructor from the caller's
 * criteria plus two lists that can change later. The phase being entered must pass the turn taker,
 * phase and additional criteria and every added criterion, or else pass any alternative criterion.
 * The combined lambda reads both lists each time it runs, so adding or removing criteria later
 * changes later checks without rebuilding the trigger.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class PhaseChangeTrigger : Trigger<PhaseChangeAction>
    {
        /// <summary>
        /// One shared instance, so the same delegate can be added and later removed by reference.
        /// Added through AddAdditionalCriteria, it blocks the trigger unless an alternative
        /// criterion accepts.
        /// </summary>
        private Func<PhaseChangeAction, bool> alwaysFalse = (PhaseChangeAction p) => false;

        public Func<TurnTaker, bool> TurnTakerCriteria { get; private set; }

        public Func<Phase, bool> PhaseCriteria { get; private set; }

        public Func<PhaseChangeAction, bool> AdditionalCriteria { get; private set; }

        /// <summary>
        /// Every entry must pass; an empty list passes.
        /// </summary>
        private List<Func<PhaseChangeAction, bool>> AdditionalExternalCriteria;

        /// <summary>
        /// Any one passing entry fires the trigger on its own; an empty list never does.
        /// </summary>
        private List<Func<PhaseChangeAction, bool>> AlternativeExternalCriteria;

        public PhaseChangeTrigger(GameController gameController, Func<TurnTaker, bool> turnTakerCriteria, Func<Phase, bool> phaseCriteria, Func<PhaseChangeAction, bool> additionalCriteria, Func<PhaseChangeAction, IEnumerator> response, IEnumerable<TriggerType> types, TriggerTiming timing, CardSource cardSource)
            : base(gameController, null, response, types, timing, cardSource)
        {
            TurnTakerCriteria = turnTakerCriteria;
            PhaseCriteria = phaseCriteria;
            AdditionalCriteria = additionalCriteria;
            // Both lists are created before Criteria is assigned, because the lambda reads them.
            AdditionalExternalCriteria = new List<Func<PhaseChangeAction, bool>>();
            AlternativeExternalCriteria = new List<Func<PhaseChangeAction, bool>>();
            // The phase entered must pass the turn taker, phase and additional criteria and every
            // added criterion, unless one of the alternative criteria accepts it.
            Criteria = (PhaseChangeAction p) => (TurnTakerCriteria(p.ToPhase.TurnTaker) && PhaseCriteria(p.ToPhase.Phase) && AdditionalCriteria(p) && AdditionalExternalCriteria.All(c => c(p))) || AlternativeExternalCriteria.Any(c => c(p));
        }

        public void AddAdditionalCriteria(Func<PhaseChangeAction, bool> criteria)
        {
            // Duplicates are skipped by delegate equality, so adding the same delegate twice
            // leaves one entry, and one Remove takes it out.
            if (!AdditionalExternalCriteria.Contains(criteria))
            {
                AdditionalExternalCriteria.Add(criteria);
            }
        }

        public void RemoveAdditionalCriteria(Func<PhaseChangeAction, bool> criteria)
        {
            if (AdditionalExternalCriteria.Contains(criteria))
            {
                AdditionalExternalCriteria.Remove(criteria);
            }
        }

        public void AddAlternativeCriteria(Func<PhaseChangeAction, bool> criteria)
        {
            if (!AlternativeExternalCriteria.Contains(criteria))
            {
                AlternativeExternalCriteria.Add(criteria);
            }
        }

        public void RemoveAlternativeCriteria(Func<PhaseChangeAction, bool> criteria)
        {
            if (AlternativeExternalCriteria.Contains(criteria))
            {
                AlternativeExternalCriteria.Remove(criteria);
            }
        }

        public Func<PhaseChangeAction, bool> GetAlwaysFalseCriteria()
        {
            return alwaysFalse;
        }

        public List<Func<PhaseChangeAction, bool>> GetExternalAdditionalCriteria()
        {
            // Returns the live list, so changes made through it affect Criteria directly.
            return AdditionalExternalCriteria;
        }
    }
}
