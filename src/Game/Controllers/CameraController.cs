/*
 * Moves a 2D camera horizontally between a player field and an enemy field, using DOTween to
 * animate the transform's x position. Awake records the starting position as the player-field
 * spot. The enemy-field spot and its drag bounds are then set from offsets through
 * SetOffsetForEnemyField followed by SetMaxOffsetOnEnemyField. Shared flags for which field is
 * shown enable the SmoothDrag component, drive the choice in ChangeField, and decide which of the
 * two time counters Update advances. During an attack, PrepareToAttack creates a tween, and
 * OnAttackingUnitPositionUpdate then pushes the camera rightward after the attacking unit, up to
 * the enemy field's right edge.
 */
using DG.Tweening;
using Game.Base;
using Game.Base.Configs;
using Game.Utils;
using System;
using System.Collections;
using UnityEngine;

namespace Game.Controllers
{
    public class CameraController : MonoBehaviour
    {
        public event Action CameraMovedToPlayerField;
        public event Action CameraMovedToEnemyField;
        
        /// <summary>
        /// Only set to true by PrepareToAttack; nothing here reads it.
        /// </summary>
        public bool canMoveOnWholeField;

        [SerializeField]
        private float startMoveSpeed;
        [SerializeField]
        private float moveTimeBetweenFields = 0.5f;
        [SerializeField]
        private SmoothDrag smoothDrag;

        private Vector3 positionForPlayerField;
        private Vector3 positionForEnemyField;
        private bool onPlayerField;
        private bool onEnemyField;
        private float maxOffsetOnEnemyField;
        private Rect playerFieldRect;
        private TimingSettings timingSettings;
        /// <summary>
        /// Null until PrepareToAttack assigns it; OnAttackingUnitPositionUpdate does nothing while
        /// it is null.
        /// </summary>
        private Tweener cameraAttackTweener;

        private Camera controlCamera;
        public Camera Camera
        {
            get
            {
                // Looks up Camera.main once and reuses the cached result, repeating the lookup
                // only while the cached reference is null.
                if (controlCamera == null)
                {
                    controlCamera = Camera.main;
                }
                return controlCamera;
            }
        }

        private float timeOnPlayerField;
        public float TimeOnPlayerFIeld
        {
            get { return timeOnPlayerField; }
        }

        private float timeOnEnemyField;
        public float TimeOnEnemyField
        {
            get { return timeOnEnemyField; }
        }

        public delegate void CameraComplitMoveDelegate();

        void Awake()
        {
            // Whatever position the scene places the camera at on load becomes the player-field
            // target that later moves return to.
            positionForPlayerField = transform.position;
            SetOnEnemyField(false);
            timingSettings = Settings.GetTimingSettings();
        }

        public void SetMaxOffsetOnEnemyField(float value)
        {
            maxOffsetOnEnemyField = value;
            // Bounds span from the enemy-field x to that x plus the offset, at the camera's
            // current y. SetOffsetForEnemyField must run first, or the bounds start from a zero x.
            smoothDrag.SetBounds(new Vector2(positionForEnemyField.x, transform.position.y), new Vector2(positionForEnemyField.x + maxOffsetOnEnemyField, transform.position.y));
        }

        public void SetOffsetForEnemyField(float offsetX)
        {
            // The offset is measured from wherever the camera stands at the time of the call, not
            // from the player-field position.
            positionForEnemyField = transform.position + new Vector3(offsetX, 0, 0);
        }

        /// <summary>
        /// The event is taken by ref so that += replaces the caller's own delegate field; adding to
        /// a copy would leave the caller's event without the handler.
        /// </summary>
        public void SubcribeToFieldChange(ref Action fieldChangeEvent)
        {
            fieldChangeEvent += ChangeField;
        }

        public void OnAttackingUnitPositionUpdate(float xValue)
        {
            // Clamps to the right bound, so with an enemy x of 10 and a max offset of 30, an input
            // of 50 becomes 40.
            if (xValue > maxOffsetOnEnemyField + positionForEnemyField.x)
            {
                xValue = positionForEnemyField.x + maxOffsetOnEnemyField;
            }
            if (cameraAttackTweener != null)
            {
                // The camera only follows forward. A unit position left of the camera is ignored,
                // and a new speed-based tween replaces the running one whenever the target moves
                // right.
                if (xValue > transform.position.x)
                {
                    transform.DOKill(false);
                    cameraAttackTweener = transform.DOMoveX(xValue, timingSettings.attackMoveSpeed).SetEase(Ease.Linear).SetSpeedBased();
                }
            }
        }

        public void PrepareToAttack()
        {
            // With both flags cleared, Update counts time on neither field until a field move sets
            // them again.
            onPlayerField = false;
            onEnemyField = false;
            canMoveOnWholeField = true;

            // Here waitBeforAttack is used as a duration in seconds, not as a speed.
            cameraAttackTweener = transform.DOMoveX(playerFieldRect.max.x, timingSettings.waitBeforAttack);
        }

        public void MoveToPlayerField(CameraComplitMoveDelegate completeDelegate = null)
        {
            // DOKill(false) stops running tweens without completing them, so their OnComplete
            // callbacks, such as a pending field-arrival event, never fire.
            transform.DOKill(false);
            SetOnEnemyField(false);
            transform.DOMoveX(positionForPlayerField.x, moveTimeBetweenFields)
                     .OnComplete(() =>
                     {
                         CameraMovedToPlayerField();
                         if (completeDelegate != null)
                         {
                             completeDelegate();
                         }
                     });
        }

        public void SetPlayerFieldRect(Rect playerFieldRect)
        {
            this.playerFieldRect = playerFieldRect;
        }

        public Tween DoMoveX(float x, float time, bool speedBased = false)
        {
            // Unlike MoveToPlayerField, this clamps into the enemy field range. With an enemy x of
            // 10 and a max offset of 30, a request for 0 goes to 10.
            x = Mathf.Clamp(x, positionForEnemyField.x, positionForEnemyField.x + maxOffsetOnEnemyField);
            return transform.DOMoveX(x, time).SetSpeedBased(speedBased);
        } 

        public void MoveToEnemyField(CameraComplitMoveDelegate completeDelegate = null)
        {
            transform.DOKill(false);
            SetOnEnemyField(true);
            transform.DOMoveX(positionForEnemyField.x, moveTimeBetweenFields)
                     .OnComplete(() =>
                     {
                         CameraMovedToEnemyField();
                         if (completeDelegate != null)
                         {
                             completeDelegate();
                         }

                         // After the arrival event and the caller's callback, one tutorial step is
                         // advanced when tutorial 4 is on step 9. A second step is advanced if the
                         // booster tutorial is active.
                         if (TutorialMain.Instance.TutorialNumber == 4 && TutorialMain.Instance.TutorialStep == 9)
                         {
                             TutorialMain.Instance.CompleteStep();
                         }
                         if (TutorialMain.Instance.BoosterTutorialActive)
                         {
                             TutorialMain.Instance.CompleteStep();
                         }
                     });
        }

        public void LevelStartMovement(CameraComplitMoveDelegate completeDelegate = null)
        {
            // Tutorial 2 starts the camera at the enemy field's left end. It highlights the enemy
            // field and begins the pan only from the highlight's callback, passing a rect that
            // spans x from -1000 to 1000 with zero height.
            if(TutorialMain.Instance.TutorialNumber == 2)
            {
                Rect rect = new Rect();
                rect.min = new Vector2(-1000, 0);
                rect.max = new Vector2(1000, 0);

                transform.position = new Vector3(positionForEnemyField.x, transform.position.y, transform.position.z);

                TutorialMain.Instance.SendEventHighlightWithMessage(
                    GameObject.FindObjectOfType<EnemyFieldController>().gameObject, 
                    Camera.main, 
                    () => {

                        CameraStartMovement(completeDelegate);

                    }, 
                    rect,
                    true,
                    0f
                );

            }
            else if (TutorialMain.Instance.TutorialNumber == 6)
            {
                // Tutorial 6 starts at the right end of the enemy range and completes a tutorial
                // step once the pan reaches the player field.
                transform.position = new Vector3(positionForEnemyField.x + maxOffsetOnEnemyField, transform.position.y, transform.position.z);
                CameraStartMovement(() => {
                    TutorialMain.Instance.CompleteStep();
                    if (completeDelegate != null)
                    {
                        completeDelegate();
                    }
                });
            }

            else if(PlayerParams.LastLoadedLevelNum == 5 && TutorialMain.Instance.TutorialNumber == 9 && TutorialMain.Instance.TutorialStep == 1)
            {
                // This case only places the camera at the enemy field. It starts no pan and never
                // calls completeDelegate.
                transform.position = new Vector3(positionForEnemyField.x, transform.position.y, transform.position.z);
            }
            else
            {
                transform.position = new Vector3(positionForEnemyField.x + maxOffsetOnEnemyField, transform.position.y, transform.position.z);

                if(TutorialMain.Instance.EnemyUnitTutorialActive)
                {
                    // The pan is held back until the enemy unit tutorial ends.
                    StartCoroutine(WaitForNewEnemyTutorial(completeDelegate));
                }
                else
                {
                    CameraStartMovement(completeDelegate);
                }               
            }
        }

        public void MoveCameraToObject(Vector3 objectPosition, CameraController cameraController)
        {
            // Half of the tk2d screen extents width. For an object at x 1000 with a half width of
            // 480, the passed controller moves to x 720.
            float screenWidth = Camera.GetComponent<tk2dCamera>().ScreenExtents.width / 2;
            Vector3 cameraPosition = cameraController.transform.position;

            cameraPosition.x = objectPosition.x - screenWidth + 200;
            cameraController.transform.position = cameraPosition;
        }

        IEnumerator WaitForNewEnemyTutorial(CameraComplitMoveDelegate completeDelegate)
        {
            while(TutorialMain.Instance.EnemyUnitTutorialActive)
            {
                // In a Unity coroutine, yielding a plain value waits one frame, so the flag is
                // checked once per frame.
                yield return true;
            }

            CameraStartMovement(completeDelegate);
        }

        public void ReturnToEnemyFieldAfterAttack(CameraComplitMoveDelegate completeDelegate = null)
        {
            // Returns only when the camera is right of the enemy field start. Otherwise the
            // callback runs at once. The flag is cleared just after MoveToEnemyField sets it.
            if (transform.position.x > positionForEnemyField.x)
            {
                MoveToEnemyField(completeDelegate);
                onEnemyField = false;
            }
            else
            {
                if (completeDelegate != null)
                {
                    completeDelegate();
                }
            }
        }

        void CameraStartMovement(CameraComplitMoveDelegate completeDelegate)
        {
            // The tween is speed-based, so startMoveSpeed is in units per second. It begins after
            // a half-second delay and eases in and out.
            transform.DOMoveX(positionForPlayerField.x, startMoveSpeed)
                             .SetSpeedBased()
                             .SetEase(Ease.InOutCubic)
                             .SetDelay(0.5f)
                             .OnComplete(() => {
                                 if (completeDelegate != null)
                                 {
                                     completeDelegate();
                                 }
                             });
        }

        private void ChangeField()
        {
            // When neither flag is set, as after PrepareToAttack, a field change goes to the
            // player field.
            if (onPlayerField)
            {
                MoveToEnemyField();
            }
            else
            {
                MoveToPlayerField();
            }
        }

        public void StopMovement()
        {
            transform.DOKill(false);
        }

        private void SetOnEnemyField(bool value)
        {
            onPlayerField = !value;
            onEnemyField = value;
            // Dragging is enabled only while the enemy field is the current target.
            smoothDrag.enabled = value;
        }

        void Update()
        {
            // Time is counted on at most one field per frame. The player field takes priority,
            // though SetOnEnemyField never sets both flags.
            if (onPlayerField)
            {
                timeOnPlayerField += Time.deltaTime;
            }
            else if (onEnemyField)
            {
                timeOnEnemyField += Time.deltaTime;
            }
        }
    }
}
