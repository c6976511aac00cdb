/*
 * Spins an image about the z axis at lightsRotationSpeed degrees per second, independent of frame
 * rate.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Game.Utils
{
    public  class SimpleRotation : MonoBehaviour
    {
        [SerializeField]
        UnityEngine.UI.Image rotateImage;

        [SerializeField]
        float lightsRotationSpeed;


        void Update()
        {
            rotateImage.transform.Rotate(Vector3.forward, lightsRotationSpeed * Time.deltaTime);
        }
    }
}
