/*
 * Fills a tutorial popup view from a TutorialPopup by setting the label text and picking the
 * speaker portrait. A speaker identifier names the sprite directly. When a matching turn taker
 * controller also exists, its hex background colour tints the popup background. Without an
 * identifier, a speaker number selects a numbered narrator sprite instead.
 */
using UnityEngine;

namespace Handelabra.Sentinels.View
{
public class UITutorialPopup : MonoBehaviour
{
    public UILabel Label;
    public UISprite BackgroundSprite;
    public UISprite SpeakerSprite;

    /// <summary>
    /// UITutorialPanel compares this reference to avoid showing the same popup twice.
    /// </summary>
    public TutorialPopup Popup { get; private set; }

    public void Configure(TutorialPopup popup)
    {
        Popup = popup;

        Label.text = popup.Text;

        if(popup.SpeakerIdentifier != null)
        {
            Handelabra.Sentinels.Engine.Controller.TurnTakerController ttc = UIGameView.Instance.GameController.FindTurnTakerController(popup.SpeakerIdentifier);

            if(ttc != null)
            {
                BackgroundSprite.color = HexColor.HexToRGB(ttc.TurnTaker.BackgroundColor);
            }

            SpeakerSprite.spriteName = popup.SpeakerIdentifier;
        }
        else if(popup.SpeakerNumber != null)
        {
            SpeakerSprite.spriteName = "Narrator-" + popup.SpeakerNumber + "-tutorial";
        }
    }
}
}
