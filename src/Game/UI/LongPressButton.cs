/*
 * Adds a long-press event to a button: holding the pointer down for 0.8 seconds fires
 * LongPressEvent once. The click that follows on release is then swallowed. Update polls the press
 * time each frame, and pressTime of -1 means no press is being timed.
 */
namespace Game.UI {
	using UnityEngine;
	using UnityEngine.Events;
	using UnityEngine.UI;
	using UnityEngine.EventSystems;

	public class LongPressButton : Button {
		public UnityEvent LongPressEvent {
			get {
				// Created lazily, so Update never fires anything until some caller has read this
				// property.
				if (longPressEvent == null) {
					longPressEvent = new UnityEvent();
				}

				return longPressEvent;
			}
		}

		private bool discardClick;
		private float pressTime = -1;
		private UnityEvent longPressEvent;
		private const float LONG_PRESS_TIME = 0.8f;

		public override void OnPointerDown(PointerEventData eventData) {
			// Reset on each new press, so only the click right after a long press is swallowed.
			discardClick = false;
			base.OnPointerDown(eventData);
			pressTime = Time.time;
		}

		public override void OnPointerUp(PointerEventData eventData) {
			base.OnPointerUp(eventData);
			pressTime = -1;
		}

		public override void OnPointerClick(PointerEventData eventData) {
			if (!discardClick) {
				base.OnPointerClick(eventData);
				pressTime = -1;
			}
		}

		private void Update() {
			if (pressTime != -1 && longPressEvent != null && Time.time - pressTime >= LONG_PRESS_TIME) {
				longPressEvent.Invoke();
				pressTime = -1;
				// Makes OnPointerClick skip the base click when the finger is released after the
				// long press.
				discardClick = true;
			}
		}
	}
}
