/*
 * Works as a checkbox: Checked just reports whether toggleGraphics is enabled. A click flips that
 * state and then raises Clicked with the sender. Uncheck clears it without raising Clicked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
    public class ToggleButton : MonoBehaviour
    {
        public event Action<ToggleButton> Clicked;

        [SerializeField]
        private Image toggleGraphics;

        [SerializeField]
        protected Button button;

        public bool Checked => toggleGraphics.enabled;

        protected virtual void Awake()
        {
            button.onClick.AddListener(() =>
            {
                toggleGraphics.enabled = !toggleGraphics.enabled;
                Clicked?.Invoke(this);
            });
        }

        public void Uncheck()
        {
            toggleGraphics.enabled = false;
        }

        protected virtual void OnDestroy()
        {
            // Removes both the button listeners and the event subscribers, so nothing holds on to
            // this object after it is destroyed.
            button.onClick.RemoveAllListeners();
            Clicked = null;
        }
    }
}
