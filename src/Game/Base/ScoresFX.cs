/*
 * Animates pooled score effects that fly from where points were earned to the progress bar and
 * then go back to the pool. ScoresFX wraps itself in a parent object created at runtime, so the
 * parent can be placed, reparented and rotated while the effect jumps and shrinks in its local
 * space. Init resets position and scales for reuse. MoveAndCollect adds the scores, starts the
 * tweens and schedules the return to the pool. ScoresFXManager takes an effect from
 * GameObjectsPool for each case (enemy unit, moves, matching) and works out the progress bar
 * target once, the first time the class is used.
 */
using System;
using DG.Tweening;
using Game.Base.Units;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Game.Base
{
    public class ScoresFX : MonoBehaviour
    {
        [SerializeField] private ParticleSystem particlesParent;
        [SerializeField] private ParticleSystem[] childParticles;
        private int scoresToAdd;
        private GameObject parentGo;
        private Vector3 initialScale;
        private Vector3[] childInitialScales;

        private const float MOVE_TIME = 0.8f;

        private void Awake()
        {
            // Each instance gets its own parent, so rotating that parent turns the local jump path
            // without touching the effect's own rotation.
            parentGo = new GameObject("scoresFX");

            transform.parent = parentGo.transform;
            parentGo.transform.rotation = Quaternion.identity;

            // Only direct children are moved to the UI layer.
            foreach (Transform t in transform)
            {
                t.gameObject.layer = LayerMask.NameToLayer("UI");
            }

            // Replaces the serialized array with every ParticleSystem under particlesParent,
            // particlesParent itself included.
            childParticles = particlesParent.GetComponentsInChildren<ParticleSystem>();
            // Scales are captured once so Init can undo the shrinking left by the previous flight.
            initialScale = transform.localScale;
            childInitialScales = new Vector3[childParticles.Length];
            for (int i = 0; i < childParticles.Length; ++i)
            {
                childInitialScales[i] = childParticles[i].transform.localScale;
            }
            particlesParent.Play(true);
        }

        public void Init(Vector3 startPosition, int scoresToAdd, Transform setParent = null)
        {
            this.scoresToAdd = scoresToAdd;
            // A null setParent puts the parent object at the scene root.
            parentGo.transform.parent = setParent;
            parentGo.transform.position = startPosition;
            // Centers the effect on its parent, so it appears exactly at startPosition.
            transform.localPosition = Vector3.zero;
            transform.localScale = initialScale;
            for (int i = 0; i < childParticles.Length; ++i)
            {
                childParticles[i].transform.localScale = childInitialScales[i];
            }
        }

        public void MoveToAndCollect(Vector3 destination, float startRotate)
        {
            // The arc height falls in 250..350 and is negated half the time, so the arc bends
            // either way; flight time is 0.8..1.3 seconds.
            float jumpYOffset = 300f + UnityEngine.Random.Range(-50f, 50f);
            float moveTime = MOVE_TIME + UnityEngine.Random.Range(0f, 0.5f);
            jumpYOffset = UnityEngine.Random.Range(0, 2) == 0 ? jumpYOffset : -jumpYOffset;
            MoveAndCollect(destination, jumpYOffset, moveTime, startRotate);
        }

        public void MoveToAndCollect(Vector3 destination, float yOffsetValue, float moveTime, float startRotate)
        {
            MoveAndCollect(destination, yOffsetValue, moveTime, startRotate);
        }

       
        private void MoveAndCollect(Vector3 destination, float jumpValue, float moveTime, float startRotate)
        {
            // Rotate adds to the parent's current rotation, and Init does not reset it.
            parentGo.transform.Rotate(Vector3.forward, startRotate);
            // Stops tweens still running on this transform, such as the short DOJump started by
            // CreateFXForEnemyUnit.
            transform.DOKill();

            // The score counts at once, but the progress bar is told only after moveTime, when the
            // effect arrives.
            ScoresManager.AddScores(scoresToAdd, moveTime);
            // DOLocalJump works in parent space, so the world destination is converted into the
            // parent's local coordinates first.
            transform.DOLocalJump(transform.parent.InverseTransformPoint(destination),
                    jumpValue, 1, moveTime, false);

            // On every update the children copy the parent's x scale, so the particles shrink with
            // it; InQuint keeps them near full size until late in the flight.
            transform.DOScale(0f, moveTime).OnUpdate(() =>
            {
                for (int i = 0; i < childParticles.Length; ++i)
                {
                    childParticles[i].transform.localScale = new Vector3(
                        transform.localScale.x, transform.localScale.x,
                        transform.localScale.x);
                }
            }).SetEase(Ease.InQuint);

            // The effect returns to the pool one second after the flight ends; the null check
            // covers an object destroyed in the meantime.
            Helpers.Invoke(() =>
            {
                if (this != null)
                {
                    GameObjectsPool.ReturnObject(this.gameObject);
                }
            }, moveTime + 1f);
        }

        /// <summary>
        /// The parent is a separate object that destroying this child does not remove.
        /// </summary>
        private void OnDestroy()
        {
            Destroy(parentGo);
        }
    }

    internal static class ScoresFXManager
    {
        private static Vector3 targetPosition;
        private static bool particlesForMovesMovedDown;

        /// <summary>
        /// Runs on first use of the class, so a ProgressBar and a main camera must exist then. The
        /// target is offset by -2 on z and stored in screen space.
        /// </summary>
        static ScoresFXManager()
        {
            targetPosition = GameObject.FindObjectOfType<UI.ProgressBar>().Center
                             + new Vector3(0f, 0f, -2f);
            targetPosition = Camera.main.WorldToScreenPoint(targetPosition);
        }

        public static void CreateFXForEnemyUnit(Vector3 position,
                                                int scoresToAdd,
                                                PlayerUnitData.Color color)
        {
            ScoresFX fx = GameObjectsPool.GetScoresFXObject(color);
            fx.Init(position, scoresToAdd);

            // Scatters the effect up to 60 units sideways with a 70-unit hop lasting 0.4 s. The
            // 0.5 s delay lets the hop finish before collection kills the tween.
            Vector3 endFXPoint = fx.transform.position;
            endFXPoint += new Vector3(UnityEngine.Random.Range(-60f, 60f), 0f);
            fx.transform.DOJump(endFXPoint, 70f, 1, 0.4f);

            Helpers.Invoke(() =>
            {
                CollectFX(fx);
            }, 0.5f);
        }

        public static void CreateFXForMoves(Vector3 position)
        {
            ScoresFX fx = GameObjectsPool.GetScoresFXObject(PlayerUnitData.Color.NONE);
            Vector3 movesResPosition = GameObject.FindObjectOfType<UI.ProgressBar>().Center;

            // Carries zero scores, so AddScores returns early. The effect is parented to the
            // camera.
            fx.Init(position, 0, Camera.main.transform);
            // Alternates between calls: a hop of 50..100, then a dip of 50..180 downward.
            float jumpHeight = particlesForMovesMovedDown
                ? UnityEngine.Random.Range(-50f, -180f)
                : UnityEngine.Random.Range(50f, 100f);

            fx.MoveToAndCollect(movesResPosition, jumpHeight, 1f, 0f);

            particlesForMovesMovedDown = !particlesForMovesMovedDown;
        }

        public static void CreateFXForMatching(Vector3 position,
                                               int scoresToAdd,
                                               PlayerUnitData.Color color)
        {
            ScoresFX fx = GameObjectsPool.GetScoresFXObject(color);
            fx.Init(position, scoresToAdd);

            // Matching effects skip the scatter hop and fly straight to the target.
            CollectFX(fx);
        }

        public static void CollectFX(ScoresFX fxObject)
        {
            // Converted back with the current camera on each call, so the target follows camera
            // movement.
            fxObject.MoveToAndCollect(Camera.main.ScreenToWorldPoint(targetPosition), 90f);
        }
    }
}
