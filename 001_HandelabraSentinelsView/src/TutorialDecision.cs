/*
 * Parses one tutorial decision entry, which TutorialTurn.FindDecisions matches against the
 * engine's pending decision by selection type, phase and sequence index. The base class reads the
 * phase and popups; this class adds the required selectionType, the optional restrictions, the
 * selection popups, and the clear and enforcement flags. Absent keys leave nullable values null
 * and flags false.
 */
using System.Collections.Generic;
using Boomlagoon.JSON;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.View
{
    public class TutorialDecision : TutorialPopupEvent
    {
        private List<TutorialPopup> _selectionPopups = new List<TutorialPopup>();

        public TutorialDecision( JSONObject jsonObject ) : base( jsonObject )
        {
            // selectionType is required and must exactly name a SelectionType member. Enum.Parse
            // throws on anything else, and TutorialDataModel's constructor catches and logs that
            // exception.
            this.SelectionType = (SelectionType) System.Enum.Parse( typeof(SelectionType), jsonObject.GetString( "selectionType" ) );
            if (jsonObject.ContainsKey("restrictCardIdentifier"))
            {
                this.RestrictCardIdentifier = jsonObject.GetString("restrictCardIdentifier");
            }
            if (jsonObject.ContainsKey("restrictAnswerIndex"))
            {
                // GetNumber yields a double and the cast truncates toward zero, so 2.9 becomes 2.
                // When the key is absent the value stays null rather than 0.
                this.RestrictAnswerIndex = (int)jsonObject.GetNumber("restrictAnswerIndex");
            }
            if (jsonObject.ContainsKey("restrictToSkip"))
            {
                this.RestrictToSkip = jsonObject.GetBoolean("restrictToSkip");
            }
            if (jsonObject.ContainsKey("selectionPopups"))
            {
                JSONArray selectionPopups = jsonObject.GetArray("selectionPopups");
                foreach (JSONValue popup in selectionPopups)
                {
                    TutorialPopup tutorialPopup = new TutorialPopup(popup.Obj);
                    _selectionPopups.Add(tutorialPopup);
                }
            }
            if ( jsonObject.ContainsKey( "clearAfter" ) )
            {
                this.ClearPopupsAfter = jsonObject.GetBoolean( "clearAfter" );
            }
            // Without sequenceIndex the value stays null, and in TutorialTurn.FindDecisions a null
            // never equals a non-null sequence index.
            if ( jsonObject.ContainsKey( "sequenceIndex" ) )
            {
                this.SequenceIndex = (int) jsonObject.GetNumber( "sequenceIndex" );
            }
            if ( jsonObject.ContainsKey( "enforcedInteraction" ) )
            {
                this.EnforcedInteraction = jsonObject.GetBoolean( "enforcedInteraction" );
            }
        }

        public SelectionType SelectionType { get; private set; }
        
        public string RestrictCardIdentifier { get; private set; }

        public int? RestrictAnswerIndex { get; private set; }

        public bool RestrictToSkip { get; private set; }

        public int? SequenceIndex { get; private set; }

        public bool ClearPopupsAfter { get; private set; }

        public bool EnforcedInteraction { get; private set; }

        public IEnumerable<TutorialPopup> SelectionPopups
        {
            get { return _selectionPopups; }
        }
    }
}
