/*
 * Five kinds of attachment, numbered 0 to 4, with linked meshes as their own kind.
 */
namespace Spine {
	public enum AttachmentType {
		Region = 0,
		Boundingbox = 1,
		Mesh = 2,
		Linkedmesh = 3,
		Path = 4,
	}
}
