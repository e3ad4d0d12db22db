/*
 * Destroys the assigned object on click, detaching it first so it leaves its parent before Unity's
 * deferred destroy.
 */
using UnityEngine;
using JetBrains.Annotations;

namespace Handelabra.Sentinels.View
{
    public class RemoveOnClick : MonoBehaviour
    {
        [CanBeNull]
        public Transform objectToRemove;
        
        private void OnClick()
        {
            this.objectToRemove.parent = null;
            Destroy(objectToRemove.gameObject);
        }
    }
}
