/*
 * Shows a colored magic fire effect: burning plays a sound and the burn particles, and removing it
 * stops the particles and returns its object to the pool after a delay. Burn does nothing once
 * Remove has cleared the active flag, so calls made during that delay are ignored.
 */
using Game.Base;
using Game.Base.Units;
using UnityEngine;

namespace Game.Behaviour
{
	public class MagicFire : MonoBehaviour {
		[SerializeField]
		private ParticleSystem burnParticles;
		[SerializeField]
		private ParticleSystem baseParticles;
		[SerializeField]
		private PlayerUnitData.Color color;

		public const float BURN_DURATION = 0.7f;

		public const float WAIT_BEFORE_DESTROY = 1f;

		private bool active = true;

		public bool Active {
			get { return active; }
		}

		public PlayerUnitData.Color Color {
			get { return color; }
		}

		public ParticleSystem FireParticlesBase {
			get { return baseParticles; }
		}

		public string DescriptionKey {
			get {
				string descriptionKey = null;

				// A color not listed here leaves the key null.
				switch (color) {
					case PlayerUnitData.Color.BLUE:
						descriptionKey = Settings.GetEffectsDescriptions().magicFireDescriptionBlue;
						break;
					case PlayerUnitData.Color.RED:
						descriptionKey = Settings.GetEffectsDescriptions().magicFireDescriptionRed;
						break;
					case PlayerUnitData.Color.GREEN:
						descriptionKey = Settings.GetEffectsDescriptions().magicFireDescriptionGreen;
						break;
					case PlayerUnitData.Color.YELLOW:
						descriptionKey = Settings.GetEffectsDescriptions().magicFireDescriptionYellow;
						break;
					case PlayerUnitData.Color.PURPLE:
						descriptionKey = Settings.GetEffectsDescriptions().magicFireDescriptionPurple;
						break;
				}

				return descriptionKey;
			}
		}

		public void Burn() {
			// Burn particles are optional, so a fire without them burns silently.
			if (active && burnParticles != null) {
				AudioManager.Instance.Notify(AudioManager.SoundEvent.MAGIC_FIRE_BURN, true, false);
				burnParticles.Play();
			}
		}

		public void Remove() {
			active = false;
			if (burnParticles != null) {
				// Passing true stops child particle systems as well.
				burnParticles.Stop(true);
			}
			baseParticles.Stop(true);
			
			// The one-second wait lets the remaining particles fade out before the object is
			// pooled.
			Helpers.Invoke(() => {
				GameObjectsPool.ReturnObject(gameObject);
			}, WAIT_BEFORE_DESTROY);
		}
	}
}
