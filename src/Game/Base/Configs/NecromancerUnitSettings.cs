/*
 * UnitSettings subclass for necromancer units that adds no members.
 */
using UnityEngine;
using Game.Base.Confgis;

namespace Game.Base.Configs
{
    public class NecromancerUnitSettings : UnitSettings
    {
        
    }
}
