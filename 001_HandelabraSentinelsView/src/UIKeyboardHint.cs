using UnityEngine;

public class UIKeyboardHint : MonoBehaviour 
{
    private UILabel _label;

	// Use this for initialization
	void Start () 
    {
        SearchForLabel();
	}

    /// <summary>
    /// Looks the label up again whenever the cached one is missing or destroyed, so hints work even
    /// before Start has run.
    /// </summary>
    private UILabel Label
    {
        get
        {
            if(_label == null)
            {
                SearchForLabel();
            }
            return _label;
        }
    }

    public void SetHintText(string text)
    {
        if(Label != null)
        {
            Label.text = text;
        }
        else
        {
            Debug.LogWarning("Could not find label for keyboard hint.");
        }
    }

    public void SearchForLabel()
    {
        // Only a label on this object is used, not one on a child.
        _label = gameObject.GetComponent<UILabel>();
    }

    public void UpdateLabel()
    {
        if(Label != null)
        {
            // Set the text, which should avoid dynamic fonts caching garbage
            var text = Label.text;
            Label.text = text;

            // Fire a fake update to the text immediately
            Label.UpdateNGUIText();
        }
    }
}
