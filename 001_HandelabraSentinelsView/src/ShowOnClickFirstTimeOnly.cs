/*
 * Activates the object only on the first click ever, remembering that in PlayerPrefsX.
 */
using Handelabra.Sentinels.Engine.Model;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class ShowOnClickFirstTimeOnly : MonoBehaviour
    {
        public Transform objectToShow;
        public string Identifier;

        void OnClick()
        {
            // The key is Identifier plus "HasBeenShown", so Identifier "Tip" uses
            // "TipHasBeenShown". An empty or null Identifier never shows anything.
            if (Identifier != string.Empty 
                && Identifier != null
                && !PlayerPrefsX.GetBool(Identifier + "HasBeenShown")
                )
            {
                objectToShow.gameObject.SetActive(true);
                PlayerPrefsX.SetBool(Identifier + "HasBeenShown", true);
            }
        }
    }
}
