/*
 * Attachment kinds, implicitly numbered from 0 in declaration order.
 */
namespace Spine
{
	public enum AttachmentType { Region, Boundingbox, Mesh, Linkedmesh, Path }
}
