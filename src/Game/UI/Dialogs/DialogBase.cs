/*
 * Declares the abstract Show and Hide pair that dialog components implement.
 */
using UnityEngine;

namespace Game.UI.Dialogs
{
    using Base;

    public abstract class DialogBase : MonoBehaviour
    {
        public abstract void Show();

        public abstract void Hide();
    }
}
