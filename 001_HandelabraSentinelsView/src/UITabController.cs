/*
 * Keeps tab buttons and tab views in step by index, so button i opens view i. Selecting a tab
 * disables its own button, enables the rest and shows only its view, while SelectedTabIndex
 * records the choice that next and previous stepping start from.
 */
using System;
using UnityEngine;
using System.Linq;

namespace Handelabra.Sentinels.View
{
    public class UITabController:MonoBehaviour
    {

        public int SelectedTabIndex { get; private set; }

        public UIButton[] TabButtons;
        public GameObject[] TabViews;

        public int InitialTabIndex;
        public bool selectFirstChild;

        void Start () 
        {
            // A negative InitialTabIndex skips startup selection and leaves buttons and views as
            // set in the scene.
            if(InitialTabIndex >= 0)
            {
                SelectTabAtIndex(InitialTabIndex);
            }
        }

        public void DeselectAllTabs()
        {
            SelectTabAtIndex(-1);
        }

        public void SelectTabAtIndex(int index)
        {
            for (int i = 0; i < TabButtons.Length; i++)
            {
                // The chosen button is disabled so it can't be pressed again; -1, or any index
                // past the arrays, matches nothing, so all buttons are enabled and all views
                // hidden.
                TabButtons[i].isEnabled = !(i == index);
            }

            for (int i = 0; i < TabViews.Length; i++)
            {
                var isHighlighted = (i == index);
                var view = TabViews[i];

                view.SetActive(isHighlighted);
            }

            SelectedTabIndex = index;
        }

        public void SelectTab(UIButton sender)
        {
            if(sender.gameObject.activeSelf)
            {
                int? index = TabButtons.IndexOf(sender);
                if(index != null)
                {
                    SelectTabAtIndex((int)index);
                }
            }
        }

        public void SelectNextTab(int offset = 0)
        {
            // Wraps past the end: with 3 tabs and tab 2 selected, offset 0 gives (2+0+1)%3 = 0; if
            // tab 0 is inactive, the retry uses offset 1 and lands on 1.
            int nextIndex = (SelectedTabIndex + offset + 1) % TabButtons.Count();
            if(TabButtons[nextIndex].gameObject.activeInHierarchy)
            {
                SelectTabAtIndex(nextIndex);
            }
            else if(TabButtons.Any(b => b.gameObject.activeInHierarchy))
            {
                SelectNextTab(offset += 1);
            }
        }

        public void SelectPreviousTab()
        {
            if (SelectedTabIndex == 0)
            {
                SelectTabAtIndex(TabButtons.Count() - 1);
            }
            else
            {
                SelectTabAtIndex(SelectedTabIndex - 1);
            }
        }

        //I don't like this, but I'm tired of implying the connection between the a given tab
        //and it's tabController
        public void TabViewWasHidden(Transform tabView)
        {
            int? index = TabViews.IndexOf(tabView.gameObject);
            if(index != null)
            {
                // Re-enables the hidden view's button so it can be pressed again; SelectedTabIndex
                // is left as it was.
                TabButtons[(int)index].isEnabled = true;
            }
        }
    }
}
