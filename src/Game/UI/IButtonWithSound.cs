/*
 * Internal contract for a button that can play a sound.
 */
namespace Game.UI
{
	interface IButtonWithSound
	{

		void PlaySound();

	}
}
