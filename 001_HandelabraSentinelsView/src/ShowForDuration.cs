/*
 * Waits for a duration that a click can cut short.
 */
using System.Collections;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class ShowForDuration : MonoBehaviour
    {
        [System.NonSerialized]
        private float waitingTime;

        void Update()
        {
            if (waitingTime > 0)
            {
                waitingTime -= Time.deltaTime;
            }
        }

        /// <summary>
        /// Coroutine that yields once per frame while Update counts waitingTime down by
        /// Time.deltaTime; Show(2) ends after about two seconds of frames. Calling Show again
        /// resets the shared timer.
        /// </summary>
        public IEnumerator Show(float seconds)
        {
            waitingTime = seconds;
            while (waitingTime > 0)
            {
                yield return null;
            }
        }

        public void OnClick()
        {
            // Zeroing the timer ends any running Show on its next frame check.
            waitingTime = 0;
        }
    }
}
