/*
 * Holds text generated on demand for a card source, plus callbacks for whether it shows in the
 * effects list, a condition, and related cards. The generator can be swapped later through
 * ReplaceString.
 */
using System;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class SpecialString
    {
        public Func<string> GeneratedString { get; private set; }
        public CardSource CardSource { get; private set; }
        public Func<bool> ShowInEffectsList { get; set; }
        public Func<IEnumerable<Card>> RelatedCards { get; set; }
        public Func<bool> Condition { get; set; }
        public bool ShowWhileIncapacitated { get; set; }

        public SpecialString(Func<string> generatedString, CardSource cardSource, Func<bool> showInEffectsList, Func<IEnumerable<Card>> relatedCards = null)
        {
            this.GeneratedString = generatedString;
            this.CardSource = cardSource;
            // A null callback here becomes one that returns false, and Condition starts out always
            // true; RelatedCards may stay null.
            this.ShowInEffectsList = showInEffectsList ?? (() => false);
            this.Condition = () => true;
            this.RelatedCards = relatedCards;
        }

        public void ReplaceString(Func<string> generatedString)
        {
            this.GeneratedString = generatedString;
        }
    }
}
