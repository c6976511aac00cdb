/*
 * Property attributes for inspector fields; the abstract base adds two string settings that
 * default to empty.
 */
using UnityEngine;

namespace Spine.Unity
{
	public abstract class SpineAttributeBase : PropertyAttribute
	{
		public string dataField  = string.Empty;

		public string startsWith = string.Empty;
	}

	public class SpineAtlasRegion : PropertyAttribute {}
}
