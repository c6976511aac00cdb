/*
 * Carries the ChestReward that ChestRewardDialog displays, fixed at construction.
 */
using Game.Base.Configs;

namespace Game.UI.Dialogs
{
    public class ChestRewardDialogData : IDialogData
    {
        public readonly ChestReward chestReward;

        public ChestRewardDialogData(ChestReward chestReward)
        {
            this.chestReward = chestReward;
        }
    }
}
