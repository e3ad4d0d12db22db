using UnityEngine;

namespace Handelabra.Sentinels.View
{
/// <summary>
/// Full-screen text panel shown while input is blocked.
/// </summary>
public class UIBlockingTextPanel : MonoBehaviour
{
    public UILabel TextLabel;

    public void Show()
    {
        this.gameObject.SetActive(true);
    }

    public void Hide()
    {
        // Hiding also hides the hidden-decision button so it is not left visible with no panel.
        this.gameObject.SetActive(false);
        //make sure that we don't leave the button on by accident
        UIGameView.Instance.ShowHiddenDecisionDialogButton.gameObject.SetActive(false);
    }

    public void SetText(string text)
    {
        TextLabel.text = text;
    }
}
}
