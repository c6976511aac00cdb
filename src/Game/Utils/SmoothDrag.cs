/*
 * Moves this transform by the world-space movement of the pointer while it is dragged. After
 * release, the movement keeps going with a decaying speed. InputController events drive
 * OnPointerDown, OnDrag and OnPointerUp in that order. OnPointerDown sets prevPosition and
 * dragTime, and OnDrag uses them. OnPointerUp turns the last drag step into a speed, which Update
 * applies until it dies out. Every move goes through UpdatePosition, which can reverse it, limits
 * x and y to the bounds and keeps z.
 */
using Game.Base;
using UnityEngine;

namespace Game.Utils
{
    public class SmoothDrag : MonoBehaviour
    {
        [SerializeField, Range(0f, 0.99f)]
        float inertia;

        [SerializeField]
        bool dragX;

        [SerializeField]
        bool dragY;

        [SerializeField]
        Vector2 minPosition;

        [SerializeField]
        Vector2 maxPosition;

        [SerializeField]
        bool inverse;

		[SerializeField]
		Controllers.InputController inputController;

        Vector3 speed;
        float dragTime;
        bool underInertia;
        Vector3 prevPosition;
        Vector3 delta;


		void Awake()
		{
			if (inputController != null)
			{
				inputController.InputDown += OnPointerDown;
				inputController.InputDrag += OnDrag;
				inputController.InputUp += OnPointerUp;
				inputController.Enabled = true;
			}
		}

		void Update()
        {
            if (underInertia)
            {
                UpdatePosition(speed * Time.deltaTime);
                // The speed decays once per frame, not per second. With inertia 0.9, the speed
                // drops to about 35% after 10 frames. The range limit of 0.99 keeps the factor
                // below 1, so the speed always shrinks. With 0, the motion stops after one frame.
                speed *= inertia;

                if (Mathf.Abs(speed.x) <= 0.0001f && Mathf.Abs(speed.y) <= 0.0001f)
                {
                    underInertia = false;
                }
            }
        }

        public void SetBounds(Vector2 minPosition, Vector2 maxPosition)
        {
            this.minPosition = minPosition;
            this.maxPosition = maxPosition;
        }

        public void OnPointerDown()
        {
            if (!enabled)
            {
                return;
            }

            dragTime = Time.time;
            prevPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            delta = Vector3.zero;
            underInertia = false;
        }

        public void OnPointerUp()
        {
            if (!enabled)
            {
                return;
            }

            underInertia = true;
            // OnDrag resets dragTime after each step, so this speed reflects only the most recent
            // drag step and not the whole gesture.
            speed = delta / (Time.time - dragTime);
        }

        public void OnDrag()
        {
            if (!enabled)
            {
                return;
            }
            // During tutorial steps 1, 3 and 5, dragging leaves the position unchanged.
            if (TutorialMain.Instance.TutorialNumber == 1 ||
				TutorialMain.Instance.TutorialNumber == 3 ||
				TutorialMain.Instance.TutorialNumber == 5)
            {
                return;
            }

            var currentPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            delta = currentPosition - prevPosition;

            if (!dragX)
            {
                delta.x = 0;
            }

            if (!dragY)
            {
                delta.y = 0;
            }

            UpdatePosition(delta);
            prevPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            dragTime = Time.time;
        }

        public void SetPosition(Vector3 position)
        {
            // The offset is current minus target. With inverse set, it is negated and the
            // transform lands on the target. For example, from x=5 to x=2 the offset is 3, which
            // flips to -3 and gives 2. Without inverse, the same call gives 8.
            UpdatePosition(new Vector3(transform.position.x - position.x, transform.position.y - position.y));
        }

        void UpdatePosition(Vector3 addValue)
        {
            if (inverse)
            {
                addValue = -addValue;
            }
            
            var resultPosition = transform.position + addValue;

            // A zero time interval in OnPointerUp produces an infinite or NaN speed. Any step
            // whose result is not finite is dropped, and the transform stays where it is.
            if (float.IsNaN(resultPosition.x) || float.IsNaN(resultPosition.y)
                || float.IsInfinity(resultPosition.x) || float.IsInfinity(resultPosition.y)
                || float.IsNaN(resultPosition.z) || float.IsInfinity(resultPosition.z))
            {
                return;
            }

            resultPosition.x = Mathf.Clamp(resultPosition.x, minPosition.x, maxPosition.x);
            resultPosition.y = Mathf.Clamp(resultPosition.y, minPosition.y, maxPosition.y);
            // Depth is always kept, so drags and SetPosition change only x and y.
            resultPosition.z = transform.position.z; 

            transform.position = resultPosition;
        }
    }
}
