/*
 * Abstract base for editor unit-data containers. Subclasses expose their data and may override the
 * empty Update to call OnDataChanged. That method raises DataChanged only when it has subscribers.
 */
using System;
using UnityEngine;
using Game.Base.Units;

namespace MatchWarriorsEditor.Behaviours.ScriptableObjects
{
    public abstract class ScriptableInspectorContainerBase : ScriptableObject
    {
        public event Action DataChanged;
        public abstract UnitData ContainerUnitData { get; }

        public virtual void Update()
        {
        }

        protected void OnDataChanged()
        {
            if (this.DataChanged != null)
            {
                this.DataChanged();
            }
        }
    }
}
