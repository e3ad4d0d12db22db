using UnityEngine;

namespace Handelabra.Sentinels.View
{
    /// <summary>
    /// Marks a widget meant only for development: it is hidden outside debug builds, and keyboard
    /// navigation leaves it out.
    /// </summary>
    public class HideForDistribution : MonoBehaviour
    {
        void Awake()
        {
            if (!Debug.isDebugBuild)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
