/*
 * Base for enemies whose description depends on their color, leaving subclasses to supply Color()
 * and the reaction to an attacker's color.
 */
using Game.Base.Units;

namespace Game.Behaviour
{
    public abstract class ColorEnemyUnit : EnemyUnit
    {
        /// <summary>
        /// Each listed color reads its wall description from the wall unit settings; an unlisted
        /// color returns null.
        /// </summary>
        protected override string DescriptionKey {
            get {
                switch (Color())
                {
                    case PlayerUnitData.Color.BLUE:
                        return Settings.GetWallUnitSettings().blueWallDescription;
                    case PlayerUnitData.Color.RED:
                        return Settings.GetWallUnitSettings().redWallDescription;
                    case PlayerUnitData.Color.GREEN:
                        return Settings.GetWallUnitSettings().greenWallDescription;
                    case PlayerUnitData.Color.YELLOW:
                        return Settings.GetWallUnitSettings().yellowWallDescription;
                    case PlayerUnitData.Color.PURPLE:
                        return Settings.GetWallUnitSettings().purpleWallDescription;
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// ColorWallUnit calls this from SetIncomingDamage when the coming hit won't destroy it.
        /// </summary>
        protected abstract void SetIncomingDamageColor(PlayerUnitData.Color attackerColor);
    }
}
