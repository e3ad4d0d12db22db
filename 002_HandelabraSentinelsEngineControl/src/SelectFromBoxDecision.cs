/*
 * Decision asking a hero's controller to pick an identifier allowed by a caller-supplied
 * predicate. It counts as complete once an identifier is set or selection is marked finished. It
 * has no index-based choices, so Index is always null and ChooseIndex ignores its argument.
 */
using System;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class SelectFromBoxDecision : DecisionBase
    {
        public SelectFromBoxDecision(GameController gameController, HeroTurnTakerController hero, SelectionType selectionType, Func<string,bool> identifierCriteria, bool isOptional = false, CardSource cardSource = null)
            : base (gameController, hero, cardSource)
        {
            IdentifierCriteria = identifierCriteria;
            SelectionType = selectionType;
            IsOptional = isOptional;
        }

        public Func<string, bool> IdentifierCriteria { get; private set; }

        public override bool Completed
        {
            get
            {
                return SelectedIdentifier != null || FinishedSelecting;
            }
        }

        public string SelectedIdentifier { get; set; }
        /// <summary>
        /// Not read by Completed; here only ToString shows it.
        /// </summary>
        public string SelectedTurnTakerIdentifier { get; set; }

        public override int? Index { get { return null; } }
        public override void ChooseIndex(int index) { }

        public override string ToString()
        {
            return string.Format("[SelectFromBoxDecision: IdentifierCriteria={0}, Completed={1}, SelectedIdentifier={2}, SelectedTurnTakerIdentifier={3}, Index={4}]", IdentifierCriteria, Completed, SelectedIdentifier, SelectedTurnTakerIdentifier, Index);
        }

        /// <summary>
        /// Passes the identifier straight to the stored predicate with no other checks.
        /// </summary>
        public bool IsIdentifierAllowed(string identifier)
        {
            return IdentifierCriteria(identifier);
        }
    }
}
