using System.Linq;
using Game.UI.Dialogs;
using UnityEngine;
using UnityEngine.UI;

namespace Gameplay
{
	// Small steps the gameplay tests share on top of GameplayScene: waiting for a dialog and pressing its buttons.
	public static class GameplayTestSteps
	{
		/// <summary>After a lost wave: the next round takes the input away, then gives it back once the player may play.</summary>
		public static bool WaitForNextWave()
		{
			return Engine.RunUntil(() => !GameplayScene.InputPanel.Enabled, 120) && GameplayScene.WaitForPlay(60);
		}

		/// <summary>The shown dialog of a type, or null.</summary>
		public static T ShownDialog<T>() where T : Component
		{
			return Object.FindObjectsOfType<T>().FirstOrDefault(dialog => dialog.gameObject.activeInHierarchy);
		}

		public static T WaitForDialog<T>(float maxSeconds = 30) where T : Component
		{
			Engine.RunUntil(() => ShownDialog<T>() != null, maxSeconds);
			return ShownDialog<T>();
		}

		/// <summary>Presses a dialog's button (a serialized field of the dialog) once its show animation is over.</summary>
		public static bool Press(Component dialog, string buttonField)
		{
			Engine.Step(20);
			return GameplayScene.Click((Button)GameplayScene.Field(dialog, buttonField));
		}
	}
}
