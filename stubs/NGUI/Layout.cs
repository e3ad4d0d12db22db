// Stand-in for NGUI's layout helpers (global namespace): UITable, UIGrid, UIScrollView and
// UICenterOnChild. Tables and grids place their children in cells when repositioned (at once: there
// is no frame loop); scroll views move by the offsets they are given. Nothing is drawn and no
// content bounds are kept.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Lays its children out in rows of at most `columns` cells (0: one row), each as large as the largest child.</summary>
public class UITable : UIWidgetContainer
{
    public delegate void OnReposition();

    public enum Direction
    {
        Down,
        Up,
    }

    public int columns;
    public Direction direction = Direction.Down;
    public Vector2 padding;
    public bool hideInactive = true;
    public bool keepWithinPanel;
    public OnReposition onReposition;
    public Comparison<Transform> onCustomSort;

    protected UIPanel mPanel;
    protected bool mInitDone;
    /// <summary>Set while a reposition is asked for and not yet done.</summary>
    protected bool mReposition;

    /// <summary>There is no frame loop here to reposition later, so it is done at once.</summary>
    public bool repositionNow
    {
        set
        {
            mReposition = value;
            if (value) Reposition();
        }
    }

    protected virtual void Init()
    {
        mInitDone = true;
        mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
    }

    public List<Transform> GetChildList()
    {
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform child = transform.GetChild(i);
            if (!hideInactive || child.gameObject.activeSelf) list.Add(child);
        }
        Sort(list);
        return list;
    }

    protected virtual void Sort(List<Transform> list)
    {
        if (onCustomSort != null) list.Sort(onCustomSort);
    }

    public virtual void Reposition()
    {
        if (!mInitDone) Init();
        mReposition = false;
        List<Transform> children = GetChildList();
        float cellWidth = 0f, cellHeight = 0f;
        foreach (Transform t in children)
        {
            Bounds b = NGUIMath.CalculateRelativeWidgetBounds(t, !hideInactive);
            cellWidth = Math.Max(cellWidth, b.size.x);
            cellHeight = Math.Max(cellHeight, b.size.y);
        }
        for (int i = 0; i < children.Count; ++i)
        {
            int column = columns > 0 ? i % columns : i, row = columns > 0 ? i / columns : 0;
            float y = padding.y + row * (cellHeight + 2f * padding.y);
            Transform t = children[i];
            t.localPosition = new Vector3(padding.x + column * (cellWidth + 2f * padding.x), direction == Direction.Down ? -y : y, t.localPosition.z);
        }
        if (keepWithinPanel && mPanel != null) mPanel.ConstrainTargetToBounds(transform, true);
        if (onReposition != null) onReposition();
    }
}

/// <summary>Lays its children out in cells of a fixed size, maxPerLine to a line (0: one line), the block placed by its pivot.</summary>
public class UIGrid : UIWidgetContainer
{
    public delegate void OnReposition();

    public enum Arrangement
    {
        Horizontal,
        Vertical,
    }

    public Arrangement arrangement = Arrangement.Horizontal;
    public float cellWidth = 100f;
    public float cellHeight = 100f;
    public int maxPerLine;
    public bool animateSmoothly;
    public bool hideInactive = true;
    public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
    public OnReposition onReposition;
    public Comparison<Transform> onCustomSort;

    /// <summary>There is no frame loop here to reposition later, so it is done at once.</summary>
    public bool repositionNow { set { if (value) Reposition(); } }

    public List<Transform> GetChildList()
    {
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform child = transform.GetChild(i);
            if (!hideInactive || child.gameObject.activeSelf) list.Add(child);
        }
        if (onCustomSort != null) list.Sort(onCustomSort);
        return list;
    }

    public Transform GetChild(int index)
    {
        List<Transform> list = GetChildList();
        return index < list.Count ? list[index] : null;
    }

    /// <summary>Takes a child out of the grid (it is left without a parent).</summary>
    public bool RemoveChild(Transform t)
    {
        if (t == null || t.parent != transform) return false;
        t.parent = null;
        Reposition();
        return true;
    }

    public virtual void Reposition()
    {
        List<Transform> children = GetChildList();
        int lines = 0, perLine = 0;
        for (int i = 0; i < children.Count; ++i)
        {
            int along = maxPerLine > 0 ? i % maxPerLine : i, line = maxPerLine > 0 ? i / maxPerLine : 0;
            perLine = Math.Max(perLine, along);
            lines = Math.Max(lines, line);
        }
        Vector2 o = UIWidget.GetPivotOffset(pivot);
        float width = (arrangement == Arrangement.Horizontal ? perLine : lines) * cellWidth;
        float height = (arrangement == Arrangement.Horizontal ? lines : perLine) * cellHeight;
        for (int i = 0; i < children.Count; ++i)
        {
            int along = maxPerLine > 0 ? i % maxPerLine : i, line = maxPerLine > 0 ? i / maxPerLine : 0;
            int x = arrangement == Arrangement.Horizontal ? along : line, y = arrangement == Arrangement.Horizontal ? line : along;
            Transform t = children[i];
            t.localPosition = new Vector3(x * cellWidth - o.x * width, (1f - o.y) * height - y * cellHeight, t.localPosition.z);
        }
        if (onReposition != null) onReposition();
    }
}

public class UIScrollView : MonoBehaviour
{
    public delegate void OnDragNotification();

    private Vector3 mMoved;

    public OnDragNotification onDragStarted;
    public UIProgressBar horizontalScrollBar;

    public UIPanel panel { get { return GetComponent<UIPanel>(); } }

    public UICenterOnChild centerOnChild { get { return GetComponentInChildren<UICenterOnChild>(); } }

    /// <summary>There is no pointer input here to drag the view.</summary>
    public bool isDragging { get { return false; } }

    /// <summary>Moves the view; its panel's clipping moves back so the visible area stays put.</summary>
    public void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
        mMoved += relative;
        UIPanel p = panel;
        if (p != null) p.clipOffset = new Vector2(p.clipOffset.x - relative.x, p.clipOffset.y - relative.y);
    }

    /// <summary>Undoes every move made so far.</summary>
    public void ResetPosition()
    {
        MoveRelative(mMoved * -1f);
    }

    /// <summary>No content bounds are kept, so the scroll bars and the position have nothing to follow.</summary>
    public void UpdatePosition()
    {
    }

    public void UpdateScrollbars()
    {
        UpdateScrollbars(true);
    }

    public void UpdateScrollbars(bool recalculateBounds)
    {
    }

    public void InvalidateBounds()
    {
    }
}

/// <summary>Centers the scroll view above it on a child.</summary>
public class UICenterOnChild : MonoBehaviour
{
    public delegate void OnCenterCallback(GameObject centeredObject);
    public delegate void OnFinished();

    public OnCenterCallback onCenter;
    public OnFinished onFinished;

    public GameObject centeredObject { get; private set; }

    public void CenterOn(Transform target)
    {
        UIScrollView view = NGUITools.FindInParents<UIScrollView>(gameObject);
        UIPanel p = view != null ? view.panel : null;
        if (p != null && target != null)
        {
            Vector3 pos = p.transform.InverseTransformPoint(target.position);
            view.MoveRelative(new Vector3(p.clipOffset.x - pos.x, p.clipOffset.y - pos.y, 0f));
        }
        centeredObject = target != null ? target.gameObject : null;
        if (onCenter != null) onCenter(centeredObject);
        if (onFinished != null) onFinished();
    }
}
