/*
 * Holds inspector-assigned buttons and labels for quest debug cheats, with no behaviour of its
 * own.
 */
using UnityEngine;
using UnityEngine.UI;
namespace Game.UI.Dialogs
{
    public class SettingsDialogDebugCheats : MonoBehaviour
	{
		public Button completeQuest1Button;

		public Button completeQuest2Button;

		public Button completeQuest3Button;

		public Text nextQuestText;

		public Text nextQuestIndex;

		public Button nextQuestButton;
	}
}
