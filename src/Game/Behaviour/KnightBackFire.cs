/*
 * Controls a three-part particle flame tinted by player color. SetColor picks a color pair from
 * serialized values, Stop fades out the live particles and halts emission, and Play turns emission
 * back on. The playing flag starts true and makes both calls idempotent, so Play has an effect
 * only after Stop.
 */
using UnityEngine;
using DG.Tweening;
using Game.Base.Units;

namespace Game.Behaviour
{
	public class KnightBackFire : MonoBehaviour
	{
		[SerializeField]
		private ParticleSystem particles1;
		[SerializeField]
		private ParticleSystem particles2;
		[SerializeField]
		private ParticleSystem particles3;
		[SerializeField]
		private Color colorRed1;
		[SerializeField]
		private Color colorRed2;
		[SerializeField]
		private Color colorGreen1;
		[SerializeField]
		private Color colorGreen2;
		[SerializeField]
		private Color colorBlue1;
		[SerializeField]
		private Color colorBlue2;
		[SerializeField]
		private Color colorYellow1;
		[SerializeField]
		private Color colorYellow2;
		[SerializeField]
		private Color colorPurple1;
		[SerializeField]
		private Color colorPurple2;

		private Tweener fadeTween;

		private PlayerUnitData.Color color;
		public PlayerUnitData.Color Color { get { return color; } }

		/// <summary>
		/// Systems 1 and 3 take the first color of a pair and system 2 takes the second. NONE or
		/// any unlisted color stores the value but leaves the particle colors unchanged.
		/// </summary>
		public void SetColor(PlayerUnitData.Color color)
		{
			this.color = color;

			Color col1, col2;

			switch (color) {
				case PlayerUnitData.Color.BLUE:
					col1 = colorBlue1;
					col2 = colorBlue2;
					break;
				case PlayerUnitData.Color.RED:
					col1 = colorRed1;
					col2 = colorRed2;
					break;
				case PlayerUnitData.Color.GREEN:
					col1 = colorGreen1;
					col2 = colorGreen2;
					break;
				case PlayerUnitData.Color.YELLOW:
					col1 = colorYellow1;
					col2 = colorYellow2;
					break;
				case PlayerUnitData.Color.PURPLE:
					col1 = colorPurple1;
					col2 = colorPurple2;
					break;
				default:
					return;
			}

			particles1.startColor = col1;
			particles2.startColor = col2;
			particles3.startColor = col1;
		}

		private bool playing = true;
		public void Stop()
		{
			if (!playing) {
				return;
			}
			playing = false;

			// Each buffer holds 5 entries, so at most 5 live particles per system are captured,
			// and any beyond that are not handled by the fade.
			ParticleSystem.Particle[] allparticles1 = new ParticleSystem.Particle[5];
			int cnt = particles1.GetParticles (allparticles1);
			ParticleSystem.Particle[] allparticles2 = new ParticleSystem.Particle[5];
			int cnt2 = particles2.GetParticles (allparticles2);
			ParticleSystem.Particle[] allparticles3 = new ParticleSystem.Particle[5];
			int cnt3 = particles3.GetParticles (allparticles3);

			if (cnt + cnt2 + cnt3 > 0) {
				Color32[] startColors1 = new Color32[cnt];
				for (int i = 0; i < cnt; ++i) {
					startColors1 [i] = allparticles1 [i].startColor;
					// The remaining-life fraction is baked into alpha: alpha 200 with 0.5 s left
					// of a 2 s life becomes 200 × 0.5 / 2 = 50. The color-over-lifetime module is
					// switched off below, so from then on alpha comes from these start colors
					// alone.
					startColors1 [i].a = (byte)(startColors1 [i].a * allparticles1 [i].remainingLifetime / allparticles1 [i].startLifetime);
				}
				Color32[] startColors2 = new Color32[cnt2];
				for (int i = 0; i < cnt2; ++i) {
					startColors2 [i] = allparticles2 [i].startColor;
					startColors2 [i].a = (byte)(startColors2 [i].a * allparticles2 [i].remainingLifetime / allparticles2 [i].startLifetime);
				}
				Color32[] startColors3 = new Color32[cnt3];
				for (int i = 0; i < cnt3; ++i) {
					startColors3 [i] = allparticles3 [i].startColor;
					startColors3 [i].a = (byte)(startColors3 [i].a * allparticles3 [i].remainingLifetime / allparticles3 [i].startLifetime);
				}

				// Over 0.8 s the factor falls from 1 to 0, scaling each saved alpha and writing
				// the captured particles back. In the example above, alpha 50 becomes 25 halfway
				// through.
				fadeTween = DOVirtual.Float (1, 0, 0.8f, val => {
					Color32 col;
					for (int i = 0; i < cnt; ++i) {
						col = startColors1 [i];
						col.a = (byte)(startColors1 [i].a * val);
						allparticles1 [i].startColor = col;
					}
					for (int i = 0; i < cnt2; ++i) {
						col = startColors2 [i];
						col.a = (byte)(startColors2 [i].a * val);
						allparticles2 [i].startColor = col;
					}
					for (int i = 0; i < cnt3; ++i) {
						col = startColors3 [i];
						col.a = (byte)(startColors3 [i].a * val);
						allparticles3 [i].startColor = col;
					}
					particles1.SetParticles (allparticles1, cnt);
					particles2.SetParticles (allparticles2, cnt2);
					particles3.SetParticles (allparticles3, cnt3);
				});
			}

			ParticleSystem.ColorOverLifetimeModule colorModule = particles1.colorOverLifetime;
			colorModule.enabled = false;
			colorModule = particles2.colorOverLifetime;
			colorModule.enabled = false;
			colorModule = particles3.colorOverLifetime;
			colorModule.enabled = false;

			// With emission off, no new particles appear while the captured ones fade.
			ParticleSystem.EmissionModule emissionModule = particles1.emission;
			emissionModule.enabled = false;
			emissionModule = particles2.emission;
			emissionModule.enabled = false;
			emissionModule = particles3.emission;
			emissionModule.enabled = false;
		}

		public void Play()
		{
			if (playing) {
				return;
			}
			playing = true;

			// Stops a fade still in progress so it cannot keep overwriting particles after
			// emission resumes.
			if (fadeTween != null && fadeTween.IsPlaying()) {
				fadeTween.Kill ();
			}

			ParticleSystem.ColorOverLifetimeModule colorModule = particles1.colorOverLifetime;
			colorModule.enabled = true;
			colorModule = particles2.colorOverLifetime;
			colorModule.enabled = true;
			colorModule = particles3.colorOverLifetime;
			colorModule.enabled = true;

			ParticleSystem.EmissionModule emissionModule = particles1.emission;
			emissionModule.enabled = true;
			emissionModule = particles2.emission;
			emissionModule.enabled = true;
			emissionModule = particles3.emission;
			emissionModule.enabled = true;

			// Each system's playback time is set to 2 s rather than restarting from 0.
			particles1.time = 2f;
			particles2.time = 2f;
			particles3.time = 2f;
		}
	}
}
