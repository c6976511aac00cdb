/*
 * Serializable mapping from a sound event to a clip path string.
 */
using System;

namespace Game.Base.Configs
{
	[Serializable]
	public struct SoundClipItem
	{
		public AudioManager.SoundEvent soundEvent;
		public string path;
	}
}
