/*
 * Shows the coin image only while Facebook has not been connected, rechecked on every enable.
 */
using Game.Base.Configs;
using UnityEngine;
using Game.UI.Dialogs;
using SmartLocalization;
using UnityEngine.UI;

namespace Game.UI
{
	public class FacebookConnectButton : MonoBehaviour
	{
		[SerializeField]
		private GameObject coinImage;

		void OnEnable()
		{
			coinImage.SetActive(! PlayerParams.FacebookWasConnected);
		}
	}
}
