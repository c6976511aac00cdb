/*
 * Runs the upgrade callback once with a sound and marks itself ready at once, with no animation to
 * wait for.
 */
using System;

namespace Game.Base.Boosters.Startup
{
  public class AttackAuraStartupBooster : StartupBooster<AttackAuraBoosterData>
  {
    public AttackAuraStartupBooster(AttackAuraBoosterData data) : base(data)
    {
    }

    protected override BoosterType BoosterType
    {
      get
      {
        return BoosterType.STARTUP_ATTACK_AURA;
      }
    }

    public override void Apply()
    {
      AudioManager.Instance.Notify(AudioManager.SoundEvent.MATCHING1);

      boosterData.upgradeUnitsDelegate();

      SendReady();
    }
  }

  public class AttackAuraBoosterData : IStartupBoosterData
  {
    public readonly Action upgradeUnitsDelegate;

    public AttackAuraBoosterData(Action upgradeUnitsDelegate)
    {
      this.upgradeUnitsDelegate = upgradeUnitsDelegate;
    }
  }
}
