/*
 * Extends HideOnClick so that each time this object is hidden, the assigned tab controller's
 * TabViewWasHidden is called.
 */
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class UICloseTabOnClick : HideOnClick
    {
        public UITabController TabController;

        private void Awake()
        {
             // The subscription happens only once, here in Awake, so TabController must already be
             // assigned by then.
             if(TabController != null)
            {               
                base.OnObjectHidden += TabController.TabViewWasHidden;
            }
        }
    }
}
