/*
 * Booster contract: its type, cancelling, readiness, and a selection border shown at a Vector3
 * position.
 */
using UnityEngine;

namespace Game.Base.Boosters
{
	public interface IBooster
	{
		BoosterType Type { get; }

		void Cancel();

		void HideSelectionBorder();

		void ShowSelectionBorder(Vector3 position);

		bool Ready();
	}
}
