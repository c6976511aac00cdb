/*
 * Turns Unity pointer events into parameterless events and follows one pointer at a time. A
 * pointer down claims touchId when no pointer is held or when it is the held pointer. A pointer up
 * from that pointer releases it. Drag fires only for the claimed pointer and can be filtered by
 * axis. Click fires when no pointer is claimed or for the claimed one. While Enabled is false,
 * which is its default, every handler returns at once.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game.Controllers
{
	public class InputController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IPointerClickHandler
	{
		public event Action InputUp;
		public event Action InputDown;
		public event Action InputDrag;
		public event Action MouseClick;

		public bool Enabled
		{
			get;
			set;
		}

		/// <summary>
		/// -1 means no pointer is claimed; any other value is the pointerId whose events pass
		/// through.
		/// </summary>
		private int touchId = -1;
		
		private bool blockVerticalDrag = false;
		
		private bool blockHorizontalDrag = false;

		public void OnPointerDown(PointerEventData eventData)
		{
			if(!Enabled)
				return;
			
			// A second pointer is ignored while one is held; e.g. with touchId 0, pointerId 1
			// returns here.
			if(eventData.pointerId != touchId)
			{
				if(touchId != -1)
					return;
			}

			touchId = eventData.pointerId;
			if(InputDown != null)
				InputDown();
		}
		
		public void OnPointerUp(PointerEventData eventData)
		{
			if(!Enabled)
				return;
			
			if(eventData.pointerId != touchId)
				return;
			
			touchId = -1;
			if(InputUp != null)
				InputUp();
		}
		
		public void OnDrag(PointerEventData eventData)
		{
			if(!Enabled)
				return;
			
			if(eventData.pointerId != touchId)
				return;
			
			// Any nonzero x movement drops the whole drag event, even if y also moved.
			if(blockHorizontalDrag)
			{
				if(eventData.delta.x != 0)
					return;
			}
			
			if(blockVerticalDrag)
			{
				if(eventData.delta.y != 0)
					return;
			}

			touchId = eventData.pointerId;
			if(InputDrag != null)
				InputDrag();
		}
		
		public void OnPointerClick(PointerEventData eventData)
		{
			if(!Enabled)
				return;
			
			if(touchId != -1 && eventData.pointerId != touchId)
				return;
			
			if(MouseClick != null)
				MouseClick();
		}

		public void BlockVerticalDrag(bool block)
		{
			blockVerticalDrag = block;
		}
		
		public void BlockHorizontalDrag(bool block)
		{
			blockHorizontalDrag = block;
		}
	}
}
