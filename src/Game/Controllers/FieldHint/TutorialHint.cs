/*
 * Shows tutorial highlights over units chosen by the caller and, for certain tutorial steps, an
 * animated hand that slides from one unit toward another and fades out. Setup subscribes to input,
 * finds the UI camera and starts the Update coroutine, and SetUnitsForHint supplies the target
 * transforms. The hint appears on the first frame that has input enabled, targets set, the hint
 * enabled and no press in progress. It hides on a press or drag and returns after release.
 */
using UnityEngine;
using System.Collections;
using Game.Behaviour;
using Game.Controllers;
using DG.Tweening;
using Game.Base;

namespace Game.Controllers.FieldHint
{
    public class TutorialHint : IPlayerFieldHint
    {
        private InputController inputController;

        private bool hintActive;

        private GameObject[] hintObjects;

        /// <summary>
        /// Targets supplied by SetUnitsForHint; while this is null, Update shows nothing.
        /// </summary>
        private Transform[] unitsForHint;

        private bool enabled;

        /// <summary>
        /// True from a press or drag until a release or click, so the hint does not reappear while
        /// the pointer is held.
        /// </summary>
        private bool mouseInteractionActive;

        private Sequence handMoveSequence;

        GameObject handPointer;

        Camera uiCamera;

        public void Setup(PlayerFieldController fieldController, InputController inputController)
        {
            this.inputController = inputController;
            Enable();
            // The UI camera is found by object name and used to convert world positions under the
            // main camera into positions for the hand pointer.
            uiCamera = GameObject.Find("UICamera").GetComponent<Camera>();
            Helpers.StartCoroutine(Update());
        }

        /// <summary>
        /// Creates one pooled highlight per target on first use and grows the array when a longer
        /// set arrives. The array never shrinks, so HideHint may disable more objects than ShowHint
        /// activates. Passing null stops new hints but leaves a shown hint visible.
        /// </summary>
        public void SetUnitsForHint(Transform[] unitsForHint)
        {
            this.unitsForHint = unitsForHint;

            if (unitsForHint != null)
            {
                if (hintObjects == null)
                {
                    hintObjects = new GameObject[unitsForHint.Length];
                    for (int i = 0; i < unitsForHint.Length; ++i)
                    {
                        hintObjects[i] = GameObjectsPool.GetHiglightHintObject();
                        hintObjects[i].SetActive(false);
                    }
                }

                if (unitsForHint.Length > hintObjects.Length)
                {
                    System.Array.Resize(ref hintObjects, unitsForHint.Length);
                    for (int i = 0; i < unitsForHint.Length; ++i)
                    {
                        if (hintObjects[i] == null)
                        {
                            hintObjects[i] = GameObjectsPool.GetHiglightHintObject();
                            hintObjects[i].SetActive(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Besides hiding the highlights, kills the hand tween sequence and returns the pointer to
        /// the pool.
        /// </summary>
        public void HideHint()
        {
            if (!hintActive)
            {
                return;
            }

            hintActive = false;
            for (int i = 0; i < hintObjects.Length; ++i)
            {
                hintObjects[i].SetActive(false);
            }
            handMoveSequence.Kill();

            GameObjectsPool.ReturnObject(handPointer);
        }

        public void Enable()
        {
            inputController.InputDown += OnInputInteraction;
            inputController.InputUp += OnMouseUp;
            inputController.InputDrag += OnInputInteraction;
            // Release and click both end the interaction, while press and drag start it.
            inputController.MouseClick += OnMouseUp;
            enabled = true;
        }

        public void Disable()
        {
            inputController.InputDown -= OnInputInteraction;
            inputController.InputUp -= OnMouseUp;
            inputController.InputDrag -= OnInputInteraction;
            inputController.MouseClick -= OnMouseUp;
            enabled = false;

            HideHint();
        }

        private void OnInputInteraction()
        {
            mouseInteractionActive = true;
            HideHint();
        }

        private void OnMouseUp()
        {
            mouseInteractionActive = false;
        }

        private IEnumerator Update()
        {
            while (true)
            {
                if (!inputController.Enabled || unitsForHint == null)
                {
                    yield return new WaitForEndOfFrame();
                    continue;
                }

                // Because hintActive stays true until HideHint, ShowHint runs once per appearance
                // rather than every frame.
                if (!hintActive && enabled && !mouseInteractionActive)
                {
                    ShowHint();
                }

                yield return new WaitForEndOfFrame();
            }
        }

        private void ShowHint()
        {
            hintActive = true;
            // After SetUnitsForHint, hintObjects holds at least unitsForHint.Length objects, so
            // each target gets its own highlight.
            for (int i = 0; i < unitsForHint.Length; ++i)
            {              
                hintObjects[i].SetActive(true);
                hintObjects[i].transform.position = unitsForHint[i].position - new Vector3(0, 0, 0.1f);
            }


            if (TutorialMain.Instance.TutorialNumber==2 && TutorialMain.Instance.TutorialStep==9)//Merge flyignunit.
            {
                return;
            }

            handPointer = GameObjectsPool.GetTutorialHandObject();

            handMoveSequence = DOTween.Sequence();
            // Starts at the pooled hand's position and, for the handled steps, is overwritten with
            // the start unit's world position before the conversion below.
            Vector3 movePosition = handPointer.transform.position;
            Tween moveTween = null;

            // Step 5 starts from unit 0, or unit 1 when unit 0 shares x with unit 2, and slides to
            // unit 2's x; step 8 starts from unit 1 and slides to unit 0's y.
            if (TutorialMain.Instance.TutorialNumber == 2)
            {
                if (TutorialMain.Instance.TutorialStep == 5)//Move left unit.
                {
                    movePosition.y = unitsForHint[0].position.y;
                    movePosition.x = unitsForHint[0].position.x;
                    if (movePosition.x == unitsForHint[2].position.x)//Some hack, on start unit dir is right, so units for hint is in reverse order
                    {
                        movePosition.x = unitsForHint[1].position.x;
                    }
                    Vector3 worldPos = new Vector3(unitsForHint[2].position.x, unitsForHint[2].position.y);
                    // The world position under the main camera is mapped to screen space and back
                    // into the UI camera's world, so the hand lines up with the unit on screen.
                    worldPos = uiCamera.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(worldPos));
                    moveTween = handPointer.transform.DOMoveX(worldPos.x, 1.5f);
                }
                else if (TutorialMain.Instance.TutorialStep == 8)//Move up unit.
                {
                    Vector3 worldPos = new Vector3(unitsForHint[0].position.x, unitsForHint[0].position.y);
                    worldPos = uiCamera.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(worldPos));
                    moveTween = handPointer.transform.DOMoveY(worldPos.y, 1.5f);

                    movePosition.y = unitsForHint[1].position.y;
                    movePosition.x = unitsForHint[1].position.x;
                }
            }

            if (TutorialMain.Instance.TutorialNumber == 4)
            {
                if (TutorialMain.Instance.TutorialStep == 3)//Move up unit.
                {
                    movePosition.x = unitsForHint[1].position.x;
                    movePosition.y = unitsForHint[1].position.y;
                    Vector3 worldPos = new Vector3(unitsForHint[0].position.x, unitsForHint[0].position.y);
                    worldPos = uiCamera.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(worldPos));
                    moveTween = handPointer.transform.DOMoveY(worldPos.y, 1.5f);
                }
                else if (TutorialMain.Instance.TutorialStep == 4)//Move right unit.
                {
                    movePosition.y = unitsForHint[1].position.y;
                    movePosition.x = unitsForHint[1].position.x;
                    Vector3 worldPos = new Vector3(unitsForHint[3].position.x, unitsForHint[3].position.y);
                    worldPos = uiCamera.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(worldPos));
                    moveTween = handPointer.transform.DOMoveX(worldPos.x, 1.5f);
                }
            }

            // The start point goes through the same conversion as the tween targets.
            handPointer.transform.position = uiCamera.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(movePosition));

            handMoveSequence.Append(moveTween);

            SpriteRenderer sprite = handPointer.GetComponentInChildren<SpriteRenderer>();
            // After the 1.5-second move, fades the hand sprite's alpha from 1 to 0 over half a
            // second.
            Tween fadeTween = DOVirtual.Float(1f, 0f, 0.5f, val => {
                    Color spriteColor = sprite.color;
                    spriteColor.a = val;
                    sprite.color = spriteColor;
                });

            handMoveSequence.Append(fadeTween);
            // The move and fade repeat up to 100 times, unless HideHint kills the sequence
            // earlier.
            handMoveSequence.SetLoops(100);
            handMoveSequence.Play();
        }
    }
}
