/*
 * Holds the inspector-assigned references for one quest row, which QuestsDialog fills in.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Dialogs
{
    public class QuestDialogItem : MonoBehaviour
    {
        public Text questText;

        public Image progressBarFill;

        public Text progressText;

        public RectTransform iconParent;

        public Image checkImage;

        public GreyedButton receiveRewardButton;

        public Text receiveRewardText;
    }
}
