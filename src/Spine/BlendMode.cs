/*
 * Blend modes numbered 0 to 3 in declaration order, with normal first.
 */
namespace Spine
{
	public enum BlendMode { normal, additive, multiply, screen }
}
