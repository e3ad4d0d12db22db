/*
 * Pairs a turn taker filter with a description that is either fixed text or a function evaluated
 * on each read. A combining constructor builds an AND of an existing criteria and an extra filter,
 * substituting pass-everything when neither is given.
 */
using System;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class LinqTurnTakerCriteria
    {
        public Func<TurnTaker, bool> Criteria { get; private set; }

        private string _description;
        private Func<string> _dynamicDescription;

        public string Description
        {
            get
            {
                // A dynamic description takes priority over the fixed string whenever both are
                // set.
                if (_dynamicDescription != null)
                {
                    return _dynamicDescription();
                }

                return _description;
            }
        }

        public LinqTurnTakerCriteria()
        {
            Criteria = tt => true;
        }

        /// <summary>
        /// Leaves both descriptions null, so Description returns null.
        /// </summary>
        public LinqTurnTakerCriteria(Func<TurnTaker, bool> criteria)
        {
            Criteria = criteria;
        }

        public LinqTurnTakerCriteria(Func<TurnTaker, bool> criteria, string description)
        {
            Criteria = criteria;
            _description = description;
        }

        public LinqTurnTakerCriteria(Func<TurnTaker, bool> criteria, Func<string> description)
        {
            Criteria = criteria;
            _dynamicDescription = description;
        }

        public LinqTurnTakerCriteria(LinqTurnTakerCriteria originalCriteria, Func<TurnTaker, bool> additionalCriteria = null, Func<string> description = null)
        {
            // A supplied dynamic description overrides whatever text is copied below.
            _dynamicDescription = description;
            if (originalCriteria != null && additionalCriteria != null)
            {
                this.Criteria = c => originalCriteria.Criteria(c) && additionalCriteria(c);
                // Copies the original's Description value now, so a dynamic original is evaluated
                // once here and not on later reads.
                this._description = originalCriteria.Description;
            }
            else if(originalCriteria != null)
            {
                this.Criteria = c => originalCriteria.Criteria(c);
                this._description = originalCriteria.Description;
            }
            else if(additionalCriteria != null)
            {
                this.Criteria = c => additionalCriteria(c);
            }
            else
            {
                // With neither criteria given, every turn taker passes.
                Criteria = tt => true;
            }
        }
    }
}
