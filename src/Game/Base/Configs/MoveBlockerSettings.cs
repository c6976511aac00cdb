/*
 * UnitSettings subclass for move blockers that adds no members.
 */
using UnityEngine;

namespace Game.Base.Configs
{
    public class MoveBlockerSettings : UnitSettings
    {

    }
}
