/*
 * Unity asset of movement, matching, attack and meteor timings, with defaults for the attack and
 * meteor speeds and waits.
 */
using UnityEngine;

namespace Game.Base.Configs
{
    public class TimingSettings : ScriptableObject
    {
        public float unitsMoveTimeOnPlayerField;
        public float matchingMoveTime;
        public float waitAfterLastUnitDeath;
        public float attackMoveSpeed = 100;
        public float waitBeforAttack = 1f;
        public float waitAfterAttack = 1f;
        public float meteorsCameraMoveSpeed = 100;
        public float meteorsStartSpeed = 200;
        public float playerUnitsMoveOutTime = 0.5f;
    }
}
