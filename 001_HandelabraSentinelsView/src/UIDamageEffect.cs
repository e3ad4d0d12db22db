/*
 * Plays a timed effect. The caller runs Play as a coroutine, which waits Duration seconds and
 * then, if asked, removes the effect's object.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class UIDamageEffect : MonoBehaviour
    {
        public float Duration;
        
        // Use this for initialization
        void Start()
        {
            
        }
        
        // Update is called once per frame
        void Update()
        {
            
        }

        public IEnumerator Play(bool removeAfterwards)
        {
            yield return new WaitForSeconds(Duration);

            if (removeAfterwards)
            {
                // Destroy only takes effect at the end of the frame, so unparenting and
                // deactivating first take the object off its parent and off screen at once.
                transform.parent = null;
                gameObject.SetActive(false);
                UnityEngine.Object.Destroy(this.gameObject);
            }
        }
    }
}
