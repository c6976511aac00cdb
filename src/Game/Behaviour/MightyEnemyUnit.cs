/*
 * A wall-like enemy whose color comes from MightyUnitData. A NONE wall takes damage from any
 * attacker, while a colored wall takes damage only from an attacker of the same color. The color
 * also selects the Spine skin and the description key, and it decides whether the attack sound
 * becomes the ignore-damage sound.
 */
using UnityEngine;

using Spine;
using Spine.Unity;
using DG.Tweening;
using Game.Base;
using Game.Base.Confgis;
using Game.Base.Units;

namespace Game.Behaviour
{
	public class MightyEnemyUnit : ColorEnemyUnit
	{
		private bool ignoreIncomingDamage;

		[SerializeField]
		private AudioManager.SoundEvent ignoreDamageSoundEvent;

		protected override string UnitNameKey { get { return Settings.GetMightyUnitSettings().unitNameKey; } }
		protected override string DescriptionKey {
			get {
				if (Color() == PlayerUnitData.Color.NONE) {
					return Settings.GetMightyUnitSettings().unitDescriptionKey;
				}
				else {
					return base.DescriptionKey;
				}
			}
		}

		protected override AudioManager.SoundEvent AttackSoundEvent { get { return ignoreIncomingDamage ? AudioManager.SoundEvent.WALL_IGNORE_DAMAGE : base.AttackSoundEvent; } }

		public override PlayerUnitData.Color Color ()
		{
			return ((MightyUnitData)unitData).color;
		}

		private const string SKIN_COLOR_NONE = "Ogr brown";
		private const string SKIN_COLOR_RED = "Ogr red";
		private const string SKIN_COLOR_GREEN = "Ogr green";
		private const string SKIN_COLOR_BLUE = "Ogr blue";
		private const string SKIN_COLOR_YELLOW = "Ogr ellow";
		private const string SKIN_COLOR_PURPLE = "Ogr purple";

		public override void Initialize (global::Game.Base.Units.UnitData unitData)
		{
			// Reads the global tutorial flag before base.Initialize, which may set it, so a
			// NONE-colored unit can restore the earlier value below.
			bool tutorialActive = false;
			tutorialActive = TutorialMain.Instance.EnemyUnitTutorialActive;
			base.Initialize (unitData);
			// Colored units always need the tutorial, and only the NONE case clears it.
			TutorialNeeded = true;


			try {
				var data = (MightyUnitData)unitData;

				string skin = string.Empty;

				switch (data.color) {
					case PlayerUnitData.Color.NONE:
						TutorialNeeded = false;
						skin = SKIN_COLOR_NONE;
						TutorialMain.Instance.EnemyUnitTutorialActive = tutorialActive;
						break;
					case PlayerUnitData.Color.BLUE:
						skin = SKIN_COLOR_BLUE;
						break;
					case PlayerUnitData.Color.GREEN:
						skin = SKIN_COLOR_GREEN;
						break;
					case PlayerUnitData.Color.RED:
						skin = SKIN_COLOR_RED;
						break;
					case PlayerUnitData.Color.YELLOW:
						skin = SKIN_COLOR_YELLOW;
						break;
					case PlayerUnitData.Color.PURPLE:
						skin = SKIN_COLOR_PURPLE;
						break;
					default:
						Debug.LogError ("wall color not setted up");
						break;
				}

				// Skin names must match skins in the skeleton data. The skeleton is rebuilt here
				// with that skin after the base setup.
				animationComponent.initialSkinName = skin;
				animationComponent.Initialize (true);

				animationComponent.state.SetAnimation (0, idleAnimationName, true);
			} catch (System.InvalidCastException) {
				Debug.LogError ("Wrong data passed to the mighty unit");
			}
		}

		public override void TakeDamage(int value, PlayerFieldUnitBase attacker)
		{
			var col = ((MightyUnitData)unitData).color;
			// A red wall ignores a blue attacker entirely but takes damage from a red one, and a
			// NONE wall takes damage from any color.
			if (col == PlayerUnitData.Color.NONE || col == attacker.Color ()) {
				base.TakeDamage (value);
			}
		}

		public override void SetIncomingDamage(int damage, PlayerUnitData.Color attackerColor)
		{
			SetIncomingDamageColor (attackerColor);
		}

		protected override void SetIncomingDamageColor(PlayerUnitData.Color attackerColor)
		{
			// This is true only for a colored wall facing an attacker of a different color, and it
			// switches the attack sound to the ignore-damage event.
			ignoreIncomingDamage = Color () != PlayerUnitData.Color.NONE && attackerColor != Color ();
		}
	}
}
