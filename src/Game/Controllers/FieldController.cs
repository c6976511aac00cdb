/*
 * Maps pointer input onto a grid of cells laid out in this object's local space and leaves the
 * unit handling to subclasses. SetupInputController wires the input controller's down, drag and up
 * events to MouseDown, MouseDrag and MouseUp. MouseDown records the press position, which MouseUp
 * uses to tell a tap from a drag and MouseDrag uses to pick a drag axis. Clicks and drags are
 * gated by two block flags that SetActive, BlockAllInput, AllowAllInput and OnAttackStarted
 * switch.
 */
using UnityEngine;

namespace Game.Controllers
{
    public abstract class FieldController : MonoBehaviour
    {
        public enum DragType
        {
            NONE,
            HORIZONTAL,
            VERTICAL
        }

        [SerializeField]
        protected float spacingVertical;

        [SerializeField]
        protected float spacingHorizontal;

        [SerializeField]
        protected float zOffsetOnRow;

        public enum DragMode
        {
            DRAG_UNITS,
            SELECT_UNIT
        }

        /// <summary>
        /// Axis chosen by the first movement of the current press; reset to NONE on every
        /// MouseDown.
        /// </summary>
        protected DragType dragType;

        protected bool clickBlocked;
        protected bool dragBlocked;
        protected DragMode dragMode;
        /// <summary>
        /// Set only by SetActive; AllowAllInput checks it so that an inactive field stays blocked.
        /// </summary>
        protected bool fieldActive;

        protected bool readyForNextRound;        

        public abstract void OnAttackWin();
        public abstract void OnAttackLose();
        
        public bool ReadyForNextRound { get { return readyForNextRound; } }

        public abstract int Cols { get; }
        public abstract int Rows { get; }

        public float SpacingHorizontal { get { return spacingHorizontal; } }
        public float SpacingVertical { get { return spacingVertical; } }

        protected const float UNIT_Z_POSITION = -200f;

        public virtual void SetupInputController(InputController inputController)
        {
            inputController.InputDown += MouseDown;
            inputController.InputUp += MouseUp;
            inputController.InputDrag += MouseDrag;
        }

        public virtual void OnAttackStarted()
        {
            BlockAllInput();
        }

        /// <summary>
        /// Divides local x by the spacing, rounds, and subtracts one. With spacingHorizontal 2, a
        /// local x of 5.2 gives 2.6, which rounds to 3, so column 2. The result can fall outside
        /// 0..Cols-1, so callers check bounds as MouseUp does.
        /// </summary>
        public int GetColByPosition(Vector3 position)
        {
            position = transform.InverseTransformPoint(position);
            int col = Mathf.RoundToInt(position.x / spacingHorizontal) - 1;
            return col;
        }

        /// <summary>
        /// Returns the world x of local x col * spacingHorizontal, without the one-column offset
        /// that GetColByPosition subtracts.
        /// </summary>
        public float GetXByColNumber(int col)
        {
            float result = transform.TransformPoint(new Vector3(col * spacingHorizontal, 0)).x;
            return result;
        }

        /// <summary>
        /// Rows run downward, so row r lies at local y -r * spacingVertical.
        /// </summary>
        protected float GetYByRowNumber(int row)
        {
            return transform.TransformPoint(new Vector3(0, -row * spacingVertical)).y;
        }

        /// <summary>
        /// Works like GetColByPosition on the negated local y. With spacingVertical 2, a local y of
        /// -4.4 gives 2.2, which rounds to 2, so row 1.
        /// </summary>
        public int GetRowByPosition(Vector3 position)
        {
            position = transform.InverseTransformPoint(position);
            int row = Mathf.RoundToInt(-position.y / spacingVertical) - 1;
            return row;
        }

        protected virtual void MouseUp()
        {
            if (clickBlocked)
            {
                return;
            }

            Vector3 worldMousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            int col = GetColByPosition(worldMousePosition);
            int row = GetRowByPosition(worldMousePosition);
            
            // A press counts as a click only if the pointer moved at most 5 screen pixels on each
            // axis since MouseDown; larger moves are drags and are ignored here.
            if (Mathf.Abs(Input.mousePosition.x - mouseDownPosition.x) <= 5f)
            {
                if (Mathf.Abs(Input.mousePosition.y - mouseDownPosition.y) <= 5f)
                {
                    // Points outside the grid give negative or too-large indices, so they are
                    // filtered out before CellClicked.
                    if (col >= 0 && col < Cols && row >= 0 && row < Rows)
                    {
                        CellClicked(col, row);
                    }
                }
            }
        }

        public virtual void BlockAllInput()
        {
            clickBlocked = true;
            dragBlocked = true;
        }

        /// <summary>
        /// Does nothing while the field is inactive; only SetActive(true) both marks the field
        /// active and unblocks it.
        /// </summary>
        public virtual void AllowAllInput()
        {
            if (fieldActive)
            {
                clickBlocked = false;
                dragBlocked = false;
            }
        }

        public void SetActive(bool active)
        {
            fieldActive = active;
            if (active)
            {
                AllowAllInput();
            }
            else
            {
                BlockAllInput();
            }
        }

        protected virtual void CellClicked(int col, int row) { }

        protected virtual void MouseDown()
        {
            // Reset so the next drag picks its axis afresh from its own first movement.
            dragType = DragType.NONE;            
            previousMousePosition = Input.mousePosition;
            mouseDownPosition = Input.mousePosition;
        }

        private Vector3 previousMousePosition;
        private Vector3 mouseDownPosition;

        /// <summary>
        /// Forwards each pointer movement to OnFieldDrag as a step from the last seen position, so
        /// subclasses receive incremental deltas rather than the total since the press.
        /// </summary>
        private void MouseDrag()
        {
            if (dragBlocked)
            {
                return;
            }

            // Frames without movement are skipped, so zero-length steps never reach OnFieldDrag
            // and cannot fix the axis.
            if (previousMousePosition == Input.mousePosition)
            {
                return;
            }

            if (dragType == DragType.NONE)
            {
                // The axis is fixed once per press by the larger component of the first step;
                // equal components, such as a step of (3, 3) pixels, choose HORIZONTAL.
                if (Mathf.Abs(Input.mousePosition.x - previousMousePosition.x) >=
                    Mathf.Abs(Input.mousePosition.y - previousMousePosition.y))
                {
                    dragType = DragType.HORIZONTAL;
                }
                else
                {
                    dragType = DragType.VERTICAL;
                }
            }

            OnFieldDrag(previousMousePosition, Input.mousePosition);
            // Updated after the call so the next step starts where this one ended.
            previousMousePosition = Input.mousePosition;
        }

        protected abstract void OnFieldDrag(Vector2 previousMousePosition, Vector2 newMousePosition);
    }
}
