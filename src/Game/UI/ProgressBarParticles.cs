/*
 * Moves the bar's edge particles along with its fill. Init puts the border particles at the left
 * middle of the bar in world space and scales the particle sizes by the bar's world height
 * compared with referenceImageSize. It also records the world width of a full fill. Update then
 * moves the particles by that width times each change in fillAmount. ProgressBar calls Init on the
 * first fill and switches emission with Play and Stop.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
    public class ProgressBarParticles : MonoBehaviour
    {
        [SerializeField]
        private ParticleSystem borderParticles;

        [SerializeField]
        private ParticleSystem dotsParticles;

        [SerializeField]
        private float referenceImageSize;

        private float unitPerFill;
        private float previousFill;
        private Image barFillImage;

        private bool initialized;

        private float baseStartSize;
        private float baseDotsRadius;
        private bool baseSizesCaptured;
        
        private void Awake()
        {
            // Making it a child of the main camera keeps its world position, and it moves with the
            // camera from then on.
            transform.parent = Camera.main.transform;
        }

        public void Init(Image fillImage)
        {
            initialized = true;
            barFillImage = fillImage;
            Vector2 min = barFillImage.rectTransform.rect.min;
            Vector2 max = barFillImage.rectTransform.rect.max;
            
            Vector2 shapePos = min;
            shapePos.y = barFillImage.rectTransform.rect.center.y;
            shapePos = barFillImage.rectTransform.TransformPoint(shapePos);
            // Shifts left by half the particle start size, so the particles start just before the
            // bar's left edge.
            shapePos.x -= borderParticles.startSize / 2;
            borderParticles.transform.position = new Vector3(shapePos.x, shapePos.y, borderParticles.transform.position.z);

            min = barFillImage.rectTransform.TransformPoint(min);
            max = barFillImage.rectTransform.TransformPoint(max);
            
            // The original sizes are saved once, so scaling on later Init calls starts from them
            // rather than compounding.
            if (!baseSizesCaptured)
            {
                baseStartSize = borderParticles.startSize;
                baseDotsRadius = dotsParticles.shape.radius;
                baseSizesCaptured = true;
            }
            // Compares the bar's world height with the reference. Example: reference 1 and height
            // 0.5 halve both the particle size and the dot radius.
            var screenSize = max.y - min.y;
            if (screenSize != referenceImageSize)
            {
                float scaleRatio = screenSize / referenceImageSize;
                borderParticles.startSize = baseStartSize * scaleRatio;
                var shape = dotsParticles.shape;
                shape.radius = baseDotsRadius * scaleRatio;
            }

            // The world width of a full bar. Example: a width of 4 with fill going from 0.25 to
            // 0.5 moves the particles by 1 unit.
            unitPerFill = max.x - min.x;
            previousFill = 0;
            // Starts from the current fill, so fill that already exists does not move the
            // particles.
            previousFill = barFillImage.fillAmount;
        }

        private void Update()
        {
            if (!initialized)
            {
                return;
            }
            
            if (barFillImage.fillAmount != previousFill)
            {
                // Dots appear once the fill reaches 10% and are never hidden here.
                if (barFillImage.fillAmount >= 0.1f)
                {
                    dotsParticles.gameObject.SetActive(true);
                }
                borderParticles.transform.position += new Vector3(unitPerFill * (barFillImage.fillAmount - previousFill), 0);
                previousFill = barFillImage.fillAmount;
            }
        }

        public void Stop()
        {
            borderParticles.Stop(true);
        }

        public void Play()
        {
            borderParticles.Play(true);
        }
    }
}
