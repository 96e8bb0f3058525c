/*
 * Modes for a path constraint's position, rotation and spacing, each a small enum starting at 0.
 */
namespace Spine {
	public enum PositionMode {
		Fixed = 0,
		Percent = 1,
	}

	public enum RotateMode {
		Tangent = 0,
		Chain = 1,
		ChainScale = 2,
	}

	public enum SpacingMode {
		Length = 0,
		Fixed = 1,
		Percent = 2,
	}
}
