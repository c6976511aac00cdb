/*
 * Moves this object toward a target at a fixed speed each frame, then locks onto it once it
 * arrives.
 */
using UnityEngine;

namespace Game.Utils
{
	public class Follow : MonoBehaviour {

		public bool instantFollow;
		public Transform target;
		[SerializeField] float speed;
		private Transform thisTransform;

		// Use this for initialization
		void Awake () {
			thisTransform = transform;
		}

		// Update is called once per frame
		void Update () {
			if(instantFollow) {
				thisTransform.position = target.position;
			}
			else {
				// Speed is per second: at speed 5 and a 0.02 s frame, the step is 0.1 units.
				var singleStep = speed * Time.deltaTime;
				thisTransform.position = Vector3.MoveTowards(thisTransform.position, target.position, singleStep);
				if(thisTransform.position == target.position) {
					// Latches on, so later target moves are copied at once instead of eased.
					instantFollow = true;
				}
			}
		}
	}
}
