/*
 * Three rotate modes numbered in declaration order, with Tangent as the default zero.
 */
namespace Spine
{
	public enum RotateMode { Tangent, Chain, ChainScale }
}
