/*
 * Unity component whose ShowDecisionWindowHelp activates the shared help panel container, then
 * opens help page "gameplay" at "target-selection".
 */
using UnityEngine;
using Handelabra.Sentinels.View;

public class LoadHelpPage : MonoBehaviour
{
    public GameObject DecisionWindowConfirmButton;

    void Start()
    {
    }

    void Update()
    {
    }
    public void ShowDecisionWindowHelp()
    {
        UIGameView.Instance.HelpPanelContainer.gameObject.SetActive(true);
        UIGameView.Instance.HelpPanel.ShowPage("gameplay", "target-selection");
    }
}
