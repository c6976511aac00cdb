/*
 * ScriptableObject asset holding a serialized list of sound clip items.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MatchWarriorsEditor
{
	public class SoundsMap : ScriptableObject
    {
		public List<SoundClipItem> clips;
	}
}
