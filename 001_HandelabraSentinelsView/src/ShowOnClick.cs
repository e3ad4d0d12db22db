/*
 * On click, activates the assigned object's game object; does nothing when none is assigned.
 */
using Handelabra.Sentinels.Engine.Model;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class ShowOnClick : MonoBehaviour
    {
        public Transform objectToShow;

        void OnClick()
        {
            if (objectToShow != null)
            {
                objectToShow.gameObject.SetActive(true);
            }
        }
    }
}
