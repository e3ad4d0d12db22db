// Stand-in for NGUI's tweens (global namespace): UITweener with TweenAlpha, TweenColor,
// TweenPosition and TweenScale, and SpringPosition. A tween takes its end value at once when played
// and then runs its onFinished callbacks; a spring arrives at once.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    private bool mForward = true;
    private bool mFinished;

    public float duration = 1f;
    public float delay;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    /// <summary>Puts the tweened value at `to` (true) or `from` (false).</summary>
    protected abstract void Sample(bool atEnd);

    public void PlayForward()
    {
        Play(true);
    }

    public void PlayReverse()
    {
        Play(false);
    }

    private void Play(bool forward)
    {
        mForward = forward;
        Sample(forward);
        mFinished = true;
        EventDelegate.Execute(onFinished);
    }

    /// <summary>Back to where the last play started.</summary>
    public void ResetToBeginning()
    {
        mFinished = false;
        Sample(!mForward);
    }

    /// <summary>A callback added to a tween that has already finished runs at once.</summary>
    public void AddOnFinished(EventDelegate del)
    {
        if (mFinished) del.Execute();
        else onFinished.Add(del);
    }
}

/// <summary>Tweens the alpha of the UIRect (widget or panel) on its GameObject.</summary>
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    public float value
    {
        get
        {
            UIRect rect = GetComponent<UIRect>();
            return rect != null ? rect.alpha : 1f;
        }
        set
        {
            UIRect rect = GetComponent<UIRect>();
            if (rect != null) rect.alpha = value;
        }
    }

    protected override void Sample(bool atEnd)
    {
        value = atEnd ? to : from;
    }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha, float delay = 0f)
    {
        TweenAlpha tween = go.AddMissingComponent<TweenAlpha>();
        tween.from = tween.value;
        tween.to = alpha;
        tween.duration = duration;
        tween.delay = delay;
        tween.PlayForward();
        return tween;
    }
}

/// <summary>Tweens the colour of the widget on its GameObject.</summary>
public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    protected override void Sample(bool atEnd)
    {
        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null) widget.color = atEnd ? to : from;
    }
}

/// <summary>Tweens the local position of its GameObject.</summary>
public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void Sample(bool atEnd)
    {
        transform.localPosition = atEnd ? to : from;
    }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition tween = go.AddMissingComponent<TweenPosition>();
        tween.from = go.transform.localPosition;
        tween.to = pos;
        tween.duration = duration;
        tween.PlayForward();
        return tween;
    }
}

/// <summary>Tweens the local scale of its GameObject.</summary>
public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void Sample(bool atEnd)
    {
        transform.localScale = atEnd ? to : from;
    }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale tween = go.AddMissingComponent<TweenScale>();
        tween.from = go.transform.localScale;
        tween.to = scale;
        tween.duration = duration;
        tween.PlayForward();
        return tween;
    }
}

/// <summary>Springs its GameObject to a local position; here it arrives at once, whatever the strength.</summary>
public class SpringPosition : MonoBehaviour
{
    public Vector3 target;
    public bool updateScrollView;

    public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPosition sp = go.AddMissingComponent<SpringPosition>();
        sp.target = pos;
        go.transform.localPosition = pos;
        return sp;
    }
}
