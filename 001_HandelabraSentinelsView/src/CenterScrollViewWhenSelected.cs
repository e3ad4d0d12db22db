/*
 * Recenters a scroll list when one of its items gains selection and the list's first or last item
 * is offscreen. It does this by enabling a UICenterOnChild, and it disables that component again
 * on deselection. On first use, OnSelect caches the first and last children of the nearest
 * UIWidgetContainer parent and the x spacing between the first two children. The offscreen tests
 * compare world positions against the UIRoot pixel size adjustment.
 */
using UnityEngine;

public class CenterScrollViewWhenSelected : MonoBehaviour
{
    public bool horizontal;
    public bool vertical;

    [System.NonSerialized]
    private GameObject _first;
    [System.NonSerialized]
    private GameObject _last;
    [System.NonSerialized]
    private UICenterOnChild _childCenterer;
	[System.NonSerialized]
	private float _distanceBetweenItemsX;

	void Start ()
	{
		// It is added disabled, so centering only happens while OnSelect has switched it on for a
		// selected item that needs it.
		_childCenterer = NGUITools.AddMissingComponent<UICenterOnChild>(gameObject);
		_childCenterer.enabled = false;
	}

    void OnSelect(bool selected)
    {
        if (_first == null || _last == null)
        {
            // The children are looked up only until they are found; if the container has no
            // children, _first and _last stay null and the lookup repeats on the next selection.
            var parent = gameObject.GetComponentInParent<UIWidgetContainer>().gameObject.transform;

            if (parent.childCount > 0)
            {
                _first = parent.GetChild(0).gameObject;

                if (parent.childCount > 1)
                {
                    var _secondChild = parent.GetChild(1).gameObject;
                    // With a single child this spacing is never set and stays 0, which makes the
                    // horizontal threshold 0.
                    _distanceBetweenItemsX = _secondChild.transform.position.x - _first.transform.position.x;

                    Debug.Log("distance set to " + _distanceBetweenItemsX);
                }

                _last = parent.GetChild(parent.transform.childCount - 1).gameObject;
            }
        }

        if (selected) 
        {
            if (vertical)
            {
                var y = gameObject.transform.position.y;
                // An item below centre checks the last item, and one above centre checks the first
                // item.
                if (y < 0 && IsOffscreenVerically(_last) || y > 0 && IsOffscreenVerically(_first))
				{
					_childCenterer.enabled = true;
				}
            }
            if (horizontal)
            {
                // positions are sometimes slightly negative or positive, when they shouldn't be - really, it's just a threshold
                var x = gameObject.transform.position.x;
                Debug.Log(gameObject.name + "'s posX is " + x);

                // An item right of centre checks the last item, an item left of centre checks the
                // first, and the edge item itself never triggers centering.
                bool needCenteringBecauseLast = gameObject != _last && x > 0 && IsOffscreenHorizontally(_last);
                bool needCenteringBecauseFirst = gameObject != _first && x < 0 && IsOffscreenHorizontally(_first);

                if (needCenteringBecauseLast || needCenteringBecauseFirst)
				{
                    if (needCenteringBecauseLast)
                    {
                        Debug.Log(_last.name + " is offscreen at " + _last.transform.position.x);
                    }
                    else
                    {
                        Debug.Log(_first.name + " is offscreen at " + _first.transform.position.x);
                    }
					_childCenterer.enabled = true;
				}
            }
        }
        else
        {
            _childCenterer.enabled = false;
        }
    }

    bool IsOffscreenVerically(GameObject go)
    {
        var adjustment = UIRoot.GetPixelSizeAdjustment(gameObject);
        // No spacing margin is applied here: the item counts as offscreen only when it is strictly
        // beyond plus or minus the adjustment.
        return go.transform.position.y < -adjustment || go.transform.position.y > adjustment;
    }

    bool IsOffscreenHorizontally(GameObject go)
    {
        var adjustment = UIRoot.GetPixelSizeAdjustment(gameObject);
		// A quarter of the item spacing widens the band. With spacing 0.4 and adjustment 1, an
		// item at x 0.95 counts as offscreen, because 0.95 + 0.1 > 1.
		var threshold = _distanceBetweenItemsX/4f;
		return go.transform.position.x - threshold < -adjustment || go.transform.position.x + threshold > adjustment;
    }
}
