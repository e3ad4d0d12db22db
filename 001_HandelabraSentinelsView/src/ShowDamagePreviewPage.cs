/*
 * On click, steps the decision window's damage preview page forward or back by one. If both flags
 * are set, NextPage wins.
 */
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class ShowDamagePreviewPage : MonoBehaviour
    {
        public UIDecisionWindow DecisionWindow;
        public bool NextPage;
        public bool PreviousPage;

        void OnClick()
        {
            if (NextPage)
            {
                DecisionWindow.GoToDamagePreviewPage(DecisionWindow.CurrentDamagePreviewPage + 1);
            }
            else if (PreviousPage && DecisionWindow.CurrentDamagePreviewPage > 0)
            {
                DecisionWindow.GoToDamagePreviewPage(DecisionWindow.CurrentDamagePreviewPage - 1);
            }
        }
    }
}
