// Stand-in for NGUI's interactive controls (global namespace): buttons, toggles, inputs, progress
// bars and sliders, popup lists, key bindings, key navigation and drag and drop. Values are stored
// and read back and change callbacks run; input arrives only as the UI camera's messages.
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : UIWidgetContainer
{
    public enum State
    {
        Normal,
        Hover,
        Pressed,
        Disabled,
    }

    private Color? mDefaultColor;
    private State mState = State.Normal;

    public GameObject tweenTarget;
    public Color hover = Color.white;
    public Color pressed = Color.white;
    public Color disabledColor = Color.gray;

    /// <summary>The target widget's own colour until one is set.</summary>
    public Color defaultColor
    {
        get
        {
            UIWidget w = targetWidget;
            return mDefaultColor ?? (w != null ? w.color : Color.white);
        }
        set { mDefaultColor = value; }
    }

    public State state { get { return mState; } }

    public bool isEnabled
    {
        get { return mState != State.Disabled; }
        set { SetState(value ? State.Normal : State.Disabled, false); }
    }

    protected GameObject target { get { return tweenTarget != null ? tweenTarget : gameObject; } }

    private UIWidget targetWidget { get { return target.GetComponent<UIWidget>(); } }

    public virtual void SetState(State state, bool instant)
    {
        mDefaultColor = defaultColor; // kept before the widget is recoloured
        mState = state;
        UpdateColor(instant);
    }

    /// <summary>Colours the target widget for the current state (at once: there is no fading).</summary>
    public void UpdateColor(bool instant)
    {
        UIWidget w = targetWidget;
        if (w == null) return;
        switch (mState)
        {
            case State.Hover: w.color = hover; break;
            case State.Pressed: w.color = pressed; break;
            case State.Disabled: w.color = disabledColor; break;
            default: w.color = defaultColor; break;
        }
    }
}

public class UIButton : UIButtonColor
{
    public string normalSprite;
    public string disabledSprite;
    public List<EventDelegate> onClick = new List<EventDelegate>();

    /// <summary>Also shows the disabled sprite while disabled, the normal one otherwise.</summary>
    public override void SetState(State state, bool instant)
    {
        base.SetState(state, instant);
        UISprite sprite = target.GetComponent<UISprite>();
        string shown = state == State.Disabled && !string.IsNullOrEmpty(disabledSprite) ? disabledSprite : normalSprite;
        if (sprite != null && !string.IsNullOrEmpty(shown)) sprite.spriteName = shown;
    }

    private void OnClick()
    {
        if (isEnabled) EventDelegate.Execute(onClick);
    }
}

public class UIToggle : UIWidgetContainer
{
    private bool? mValue;
    private bool mStarted;

    public bool startsActive;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    /// <summary>Starts as startsActive; once started, a change runs onChange.</summary>
    public bool value
    {
        get { return mValue ?? startsActive; }
        set
        {
            bool changed = value != this.value;
            mValue = value;
            if (changed && mStarted) EventDelegate.Execute(onChange);
        }
    }

    /// <summary>Comes up with its value and runs onChange once for it.</summary>
    protected virtual void Start()
    {
        mStarted = true;
        EventDelegate.Execute(onChange);
    }
}

public class UIInput : UIWidgetContainer
{
    public string value = "";

    /// <summary>An input is selected while it is UICamera's selected object.</summary>
    public bool isSelected
    {
        get { return UICamera.selectedObject == gameObject; }
        set
        {
            if (value) UICamera.selectedObject = gameObject;
            else if (isSelected) UICamera.selectedObject = null;
        }
    }
}

public class UIProgressBar : UIWidgetContainer
{
    private float mValue = 1f;

    public UIWidget foregroundWidget;
    public UIWidget backgroundWidget;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    /// <summary>Between 0 and 1; a change runs onChange.</summary>
    public float value
    {
        get { return mValue; }
        set
        {
            float v = System.Math.Max(0f, System.Math.Min(1f, value));
            if (v == mValue) return;
            mValue = v;
            EventDelegate.Execute(onChange);
        }
    }

    /// <summary>The alpha of the bar's widgets.</summary>
    public float alpha
    {
        get { return foregroundWidget != null ? foregroundWidget.alpha : backgroundWidget != null ? backgroundWidget.alpha : 1f; }
        set
        {
            if (foregroundWidget != null) foregroundWidget.alpha = value;
            if (backgroundWidget != null) backgroundWidget.alpha = value;
        }
    }

    /// <summary>Nothing is drawn, so the bar's look has nothing to catch up with.</summary>
    public void ForceUpdate()
    {
    }

    /// <summary>Comes up with its value and runs onChange once for it.</summary>
    protected virtual void Start()
    {
        EventDelegate.Execute(onChange);
    }
}

public class UISlider : UIProgressBar
{
}

public class UIScrollBar : UISlider
{
}

public class UIPopupList : UIWidgetContainer
{
    public List<string> items = new List<string>();
    public List<object> itemData = new List<object>();
    public string value;

    public void AddItem(string text)
    {
        AddItem(text, null);
    }

    public void AddItem(string text, object data)
    {
        items.Add(text);
        itemData.Add(data);
    }

    public void Clear()
    {
        items.Clear();
        itemData.Clear();
    }
}

/// <summary>Turns a key into a press and click (or a selection) of its GameObject.</summary>
public class UIKeyBinding : MonoBehaviour
{
    public enum Action
    {
        PressAndClick,
        Select,
        All,
    }

    public KeyCode keyCode = KeyCode.None;
    public Action action = Action.PressAndClick;

    protected bool mIgnoreUp;
    protected bool mIsInput;
    protected bool mPress;

    protected virtual void Start()
    {
        mIsInput = GetComponent<UIInput>() != null;
    }

    /// <summary>Bindings here carry no modifier key, so none has to be held.</summary>
    protected bool IsModifierActive()
    {
        return true;
    }

    protected virtual void Update()
    {
        if (keyCode == KeyCode.None || UICamera.inputHasFocus) return;
        if (Input.GetKeyDown(keyCode) && action != Action.Select)
        {
            mPress = true;
            OnBindingPress(true);
        }
        if (Input.GetKeyUp(keyCode))
        {
            if (action != Action.Select)
            {
                OnBindingPress(false);
                if (mPress) OnBindingClick();
                mPress = false;
            }
            if (action != Action.PressAndClick) UICamera.selectedObject = gameObject;
        }
    }

    protected virtual void OnBindingPress(bool pressed)
    {
        UICamera.Notify(gameObject, "OnPress", pressed);
    }

    protected virtual void OnBindingClick()
    {
        UICamera.Notify(gameObject, "OnClick", null);
    }
}

/// <summary>Arrow-key navigation between objects: the set neighbour, else the nearest one that way.</summary>
public class UIKeyNavigation : MonoBehaviour
{
    public static List<UIKeyNavigation> list = new List<UIKeyNavigation>();

    public GameObject onUp;
    public GameObject onDown;
    public GameObject onLeft;
    public GameObject onRight;

    protected virtual void OnEnable()
    {
        list.Add(this);
    }

    protected virtual void OnDisable()
    {
        list.Remove(this);
    }

    public virtual void OnKey(KeyCode key)
    {
        GameObject go = null;
        switch (key)
        {
            case KeyCode.LeftArrow: go = GetLeft(); break;
            case KeyCode.RightArrow: go = GetRight(); break;
            case KeyCode.UpArrow: go = GetUp(); break;
            case KeyCode.DownArrow: go = GetDown(); break;
        }
        if (go != null) UICamera.selectedObject = go;
    }

    protected GameObject GetLeft() { return onLeft != null ? onLeft : Nearest(-1f, 0f); }
    protected GameObject GetRight() { return onRight != null ? onRight : Nearest(1f, 0f); }
    protected GameObject GetUp() { return onUp != null ? onUp : Nearest(0f, 1f); }
    protected GameObject GetDown() { return onDown != null ? onDown : Nearest(0f, -1f); }

    private GameObject Nearest(float dx, float dy)
    {
        Vector3 p = transform.position;
        UIKeyNavigation best = null;
        float bestDistance = float.MaxValue;
        foreach (UIKeyNavigation nav in list)
        {
            if (nav == this || !NGUITools.GetActive(nav)) continue;
            Vector3 q = nav.transform.position;
            float x = q.x - p.x, y = q.y - p.y;
            float distance = x * x + y * y;
            if (x * dx + y * dy > 0f && distance < bestDistance)
            {
                best = nav;
                bestDistance = distance;
            }
        }
        return best != null ? best.gameObject : null;
    }
}

public class UIDragDropItem : MonoBehaviour
{
    public enum Restriction
    {
        None,
        Horizontal,
        Vertical,
        PressAndHold,
    }

    public Restriction restriction = Restriction.None;
    public bool cloneOnDrag;
    public bool interactable = true;

    protected Transform mParent;
    protected Collider mCollider;
    protected Collider2D mCollider2D;
    protected UIButton mButton;
    protected UIGrid mGrid;
    protected UITable mTable;
    protected UIDragScrollView mDragScrollView;

    private bool mDragging;

    protected Transform mTrans { get { return transform; } }

    /// <summary>The UI camera's drag-start message: the item leaves its place and stops taking clicks
    /// until the drag ends. Items that would drag a copy (cloneOnDrag) are not dragged here.</summary>
    private void OnDragStart()
    {
        if (!interactable || cloneOnDrag || mDragging) return;
        mDragging = true;
        mButton = GetComponent<UIButton>();
        mCollider = GetComponent<Collider>();
        mCollider2D = GetComponent<Collider2D>();
        mDragScrollView = GetComponent<UIDragScrollView>();
        if (mButton != null) mButton.isEnabled = false;
        else if (mCollider != null) mCollider.enabled = false;
        else if (mCollider2D != null) mCollider2D.enabled = false;
        if (mDragScrollView != null) mDragScrollView.enabled = false;
        mParent = mTrans.parent;
        mGrid = NGUITools.FindInParents<UIGrid>(mParent);
        mTable = NGUITools.FindInParents<UITable>(mParent);
    }

    /// <summary>Ends the drag in progress, if any, over the given surface (null: over nothing).</summary>
    public void StopDragging(GameObject go)
    {
        if (!mDragging) return;
        mDragging = false;
        OnDragDropRelease(go);
    }

    /// <summary>Drops the item into the container under the surface, else back where it came from.</summary>
    protected virtual void OnDragDropRelease(GameObject surface)
    {
        if (mButton != null) mButton.isEnabled = true;
        else if (mCollider != null) mCollider.enabled = true;
        else if (mCollider2D != null) mCollider2D.enabled = true;

        UIDragDropContainer container = surface != null ? NGUITools.FindInParents<UIDragDropContainer>(surface) : null;
        if (container != null) mTrans.parent = container.reparentTarget != null ? container.reparentTarget : container.transform;
        else mTrans.parent = mParent;

        mParent = mTrans.parent;
        mGrid = NGUITools.FindInParents<UIGrid>(mParent);
        mTable = NGUITools.FindInParents<UITable>(mParent);
        EnableDragScrollView();
        NGUITools.MarkParentAsChanged(gameObject);
        if (mTable != null) mTable.repositionNow = true;
        if (mGrid != null) mGrid.repositionNow = true;
        OnDragDropEnd();
    }

    protected virtual void OnDragDropEnd()
    {
    }

    protected void EnableDragScrollView()
    {
        if (mDragScrollView != null) mDragScrollView.enabled = true;
    }
}

public class UIDragDropContainer : MonoBehaviour
{
    public Transform reparentTarget;
}

/// <summary>Lets dragging this object scroll the given scroll view.</summary>
public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;
}
