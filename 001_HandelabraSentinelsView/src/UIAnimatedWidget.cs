/*
 * Moves one widget onto another by copying the target's world position, width and height, and can
 * reparent it under the target first. UpdateToTargetWidget picks either the instant path or the
 * HOTween-animated path. Both paths store the target in targetWidget, and a null target leaves the
 * widget where it is. The one exception is the animated path with a fade requested, which still
 * drops alpha to zero.
 */
using UnityEngine;
using Holoville.HOTween;
using Handelabra;

namespace Handelabra.Sentinels.View
{
public class UIAnimatedWidget : MonoBehaviour
{
	public UIWidget animatedWidget; // widget to be animated and positioned over target when updated
	public UIWidget targetWidget; 	// widget where animatedTarget should go, can be set via AnimateTo() and SnapTo()
	
	//===========================================================
	// UNITY
	//===========================================================

	public void Start()
	{
	}


	//===========================================================
	// METHODS
	//===========================================================
	public void UpdateToTargetWidget(UIWidget target, bool doReparent = false, bool animated = false, bool fadeInAtTarget = false)
	{
		if(animated)
		{
			AnimateToTargetWidget(target, doReparent, fadeInAtTarget);
		}
		else
		{
			SnapToWidget(target, doReparent);
		}
	}

	public void AnimateToTargetWidget(UIWidget target, bool doReparent, bool fadeInAtTarget)
	{
		targetWidget = target;

		if(fadeInAtTarget)
		{
			animatedWidget.alpha = 0.0f;
		}

		if(target != null)
		{
			if(doReparent)
			{
				animatedWidget.transform.parent = targetWidget.transform;
				NGUITools.MarkParentAsChanged(targetWidget.gameObject); 
			}
			
			// All three tweens share one duration so position and size arrive together. The end
			// position is the target's world position read now, so later movement of the target is
			// not followed.
			float durationInSeconds = GameConstants.AnimatedWidgetDuration;
            
            HOTween.To(animatedWidget.transform, durationInSeconds, "position", targetWidget.transform.position);
            HOTween.To(animatedWidget, durationInSeconds, "width", targetWidget.width);
            HOTween.To(animatedWidget, durationInSeconds, "height", targetWidget.height);

			if(fadeInAtTarget)
			{
				// Fades back up from the zero alpha set above, starting only after a delay of
				// FadeInDuration. The false makes 1.0 an absolute end value.
				HOTween.To(animatedWidget, durationInSeconds, "alpha", 1.0f, false, EaseType.EaseInOutCubic, GameConstants.FadeInDuration);
			}
		}
	}

	[ContextMenu("SnapToWidget")] 
	public void SnapToWidget(UIWidget target, bool doReparent)
	{
		targetWidget = target;
		
		if(targetWidget != null)
		{
			if(doReparent)
			{
				animatedWidget.transform.parent = targetWidget.transform;
				NGUITools.MarkParentAsChanged(targetWidget.gameObject); 
			}
			
            animatedWidget.transform.position = targetWidget.transform.position;
			animatedWidget.width = targetWidget.width;
            animatedWidget.height = targetWidget.height;
        }
		     
	}
}
}
