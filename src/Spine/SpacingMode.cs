/*
 * Three spacing modes; Length is 0 and therefore the default value.
 */
namespace Spine
{
	public enum SpacingMode { Length, Fixed, Percent }
}
