/*
 * Hides its own object once the player's available level number exceeds 7.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Base.Configs;
using Game.Base;

namespace Game.UI.Menu
{
	public class MapQuestsItem : MonoBehaviour {

		void Awake ()
		{
			if (PlayerParams.AvailableLevelNum > 7) {
				gameObject.SetActive (false);
			}
		}
	}
}
