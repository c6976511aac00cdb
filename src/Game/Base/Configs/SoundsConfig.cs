/*
 * Unity asset holding the list of sound clip entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Game.Base.Configs
{
	public class SoundsConfig : ScriptableObject
	{
		public List<SoundClipItem> clipsMap;
	}
}
