/*
 * Serializable pairing of a sound event with an AudioClip asset reference.
 */
using System;
using UnityEngine;
using Game.Base;


namespace MatchWarriorsEditor
{
	[Serializable]
	public struct SoundClipItem
	{
		public AudioManager.SoundEvent soundEvent;
		public AudioClip clip;
	}
}
