/*
 * Builds one tutorial popup from JSON: speaker, localized text, display timing, screen anchors,
 * and clear and end flags. Every key is optional, so absent values stay null or false. Explicit
 * anchor numbers are read first and the shorthand position flags after them, so a flag overrides
 * the matching explicit anchor.
 */
using Boomlagoon.JSON;
using I2.Loc;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class TutorialPopup
    {
        /// <summary>
        /// Margins for the shorthand position flags, on an anchor scale whose halves split at 0.5.
        /// RightPadding is itself the right edge value, not a margin.
        /// </summary>
        static float LeftPadding = 0.05f;
        static float RightPadding = 0.98f;
        static float CenterPadding = 0.05f;
        static float VerticalPadding = 0.05f;


        public TutorialPopup( JSONObject jsonObject )
        {
            if (jsonObject.ContainsKey("speaker")) {
                this.SpeakerIdentifier = jsonObject.GetString("speaker");
            }
            if ( jsonObject.ContainsKey( "n" ) )
            {
                this.SpeakerNumber = (int) jsonObject.GetNumber( "n" );
            }
            if ( jsonObject.ContainsKey( "text" ) )
            {
                string text = jsonObject.GetString( "text" );

                // The text is used as a term key under the Tutorial category. When the lookup
                // returns string.Empty, the raw text is kept.
                string localizedValue = LocalizationManager.GetTermTranslation("Tutorial/" + text);
                if(localizedValue != string.Empty)
                {
                    text = localizedValue;
                }

                // {BR} marks a line break, so "Ready?{BR}Go" becomes two lines. The replacement
                // runs after localization, so translated text can use the marker too.
                this.Text = text.Replace( "{BR}", System.Environment.NewLine );
            }
            if (jsonObject.ContainsKey("duration"))
            {
                this.Duration = jsonObject.GetNumber("duration");
            }
            if (jsonObject.ContainsKey("tapToContinue"))
            {
                this.TapToContinue = jsonObject.GetBoolean("tapToContinue");
            }
            if (jsonObject.ContainsKey("anchorLeft"))
            {
                this.AnchorLeft = (float) jsonObject.GetNumber("anchorLeft");
            }
            if (jsonObject.ContainsKey("anchorRight"))
            {
                this.AnchorRight = (float) jsonObject.GetNumber("anchorRight");
            }
            if (jsonObject.ContainsKey("anchorTop"))
            {
                this.AnchorTop = (float) jsonObject.GetNumber("anchorTop");
            }
            if (jsonObject.ContainsKey("anchorBottom"))
            {
                this.AnchorBottom = (float) jsonObject.GetNumber("anchorBottom");
            }
            // The flags apply in order and a later one wins. With both "right" and "left" set, the
            // result is left: AnchorLeft 0.05 and AnchorRight 0.45. "right" alone gives 0.55 to
            // 0.98.
            if (jsonObject.ContainsKey("right") && jsonObject.GetBoolean("right"))
            {
                this.AnchorLeft = 0.5f + CenterPadding;
                this.AnchorRight = RightPadding;
            }
            if (jsonObject.ContainsKey("left") && jsonObject.GetBoolean("left"))
            {
                this.AnchorLeft = LeftPadding;
                this.AnchorRight = 0.5f - CenterPadding;
            }
            // top sets AnchorTop to 0.95 and bottom sets AnchorBottom to 0.05; neither changes the
            // other edge.
            if (jsonObject.ContainsKey("top") && jsonObject.GetBoolean("top"))
            {
                this.AnchorTop = 1f - VerticalPadding;
            }
            if (jsonObject.ContainsKey("bottom") && jsonObject.GetBoolean("bottom"))
            {
                this.AnchorBottom = VerticalPadding;
            }
            // center and centerTop overwrite AnchorTop, including a value set by top. centerTop
            // wins over center because it runs last.
            if (jsonObject.ContainsKey("center") && jsonObject.GetBoolean("center"))
            {
                this.AnchorTop = 0.65f;
            }
            if (jsonObject.ContainsKey("centerTop") && jsonObject.GetBoolean("centerTop"))
            {
                this.AnchorTop = 0.75f;
            }
            if (jsonObject.ContainsKey( "clear" ))
            {
                this.ClearPrevious = jsonObject.GetBoolean("clear");
            }
            if (jsonObject.ContainsKey("endTutorial"))
            {
                this.EndTutorial = jsonObject.GetBoolean("endTutorial");
            }
        }

        public string SpeakerIdentifier { get; private set; }
        public int? SpeakerNumber { get; private set; }

        public string Text { get; private set; }

        public double? Duration { get; private set; }
        public bool TapToContinue { get; private set; }

        public float? AnchorLeft { get; private set; }
        public float? AnchorRight { get; private set; }
        public float? AnchorTop { get; private set; }
        public float? AnchorBottom { get; private set; }

        public bool ClearPrevious { get; private set; }
        public bool EndTutorial { get; private set; }
    }
}
