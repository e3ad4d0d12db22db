using UnityEngine;
using Holoville.HOTween;
using System;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.View
{
/// <summary>
/// Both components are fetched in Start, so they must be on the same object.
/// </summary>
[RequireComponent(typeof(UICardView))]
[RequireComponent(typeof(UIDragDropItem))]
public class UICardDragDrop : MonoBehaviour
{
	[NonSerialized]
	UIPanel panel;
	[NonSerialized]
	UIDragDropItem dragDropItem;
	[NonSerialized]
	UICardView cardView;
	[NonSerialized]
	UIScrollView scrollView;

	/// <summary>
	/// Not used by the code here.
	/// </summary>
	public const float DraggingScaleFactor = 1.3f;
    public const float DraggingScaleAnimationDuration = 0.1f;

	//===========================================================
	// UNITY
	//===========================================================

	private void Start()
	{
		panel = base.GetComponentInChildren<UIPanel>();
		dragDropItem = base.GetComponent<UIDragDropItem>();
		if (dragDropItem == null)
		{
			Debug.LogError("dragDropItem is null");
		}
		cardView = base.GetComponent<UICardView>();
		if (cardView == null)
		{
			Debug.LogError("cardView is null");
		}

		scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
		if(scrollView != null)
		{
			// Removed in OnDestroy so the scroll view does not keep calling a destroyed card.
			scrollView.onDragStarted += ScrollViewDragStarted;  
		}
	}

	void OnDestroy()
	{
		if(scrollView != null)
		{
			scrollView.onDragStarted -= ScrollViewDragStarted;  
		}
	}

	void ScrollViewDragStarted()
	{
		// Once the list starts scrolling the card cannot be dragged, so scrolling and dragging
		// never happen together.
		if(dragDropItem != null && dragDropItem.enabled)
		{
			dragDropItem.enabled = false;
		}
	}

	//===========================================================
	// HANDLING CANCEL DRAG (ALT+TAB)
	//===========================================================
	void OnApplicationFocus(bool hasFocus)
	{
		// Losing focus mid-drag ends the drag so the card is not stuck on the cursor.
		if ((!hasFocus) && dragDropItem != null && _dragging)
		{
			Debug.Log("UICardDragDrop.OnApplicationFocus cancelling drag", this);
			dragDropItem.StopDragging(null);
		}
	}
	void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus && dragDropItem != null && _dragging)
		{
			Debug.Log("UICardDragDrop.OnApplicationPause cancelling drag" + this);
			dragDropItem.StopDragging(null);
		}
	}
	

	//===========================================================
	// DRAG DROP (HOLD TO DRAG)
	//===========================================================

	private void OnPress(bool isPressed)
	{
		// Press events still arrive during a drag; handling them would disable the drag.
		if(_dragging)
		{
			Debug.Log("Ignoring OnPress while dragging.");
			return;
		}

		UIDecisionAnswer answer = base.GetComponent<UIDecisionAnswer>();

		// Dragging is enabled only for a decision answer that allows it, and only on press.
		if (answer != null && answer.AllowDragDrop)
		{
			if (isPressed)
			{
				dragDropItem.enabled = true;
			}
		}
		else
		{
			if(dragDropItem != null)
			{
				dragDropItem.enabled = false;
			}
		}
	}

	//For some reason, disabling the interaction with pressing down on the item being dragged causes this event to propogate for hand cards or things in the card prompt window.
	//So we set a bool, enable _dragging during OnDragStart, and disable during OnDragEnd.
	//Then the code above uses that to make sure we don't undo dragging.
	[NonSerialized]
	private bool _dragging = false;

	void OnDragStart()
	{
		_dragging = true;
		if(UIGameView.Instance != null) 
		{
			// Prompt colliders are off during the drag so they do not catch the drop, and back on
			// when it ends.
			UIGameView.Instance.promptDisplay.EnableColliders(false);
		}
	}

	void OnDragEnd()
	{
		_dragging = false;
		if(UIGameView.Instance != null)
		{
			UIGameView.Instance.promptDisplay.EnableColliders(true);
		}
	}
}
}
