/*
 * Enums for atlas page pixel formats, texture filtering and wrapping, plus the interface that
 * loads a texture for a page and unloads it given as a plain object.
 */
namespace Spine {
	public enum Format {
		Alpha = 0,
		Intensity = 1,
		LuminanceAlpha = 2,
		RGB565 = 3,
		RGBA4444 = 4,
		RGB888 = 5,
		RGBA8888 = 6,
	}

	public enum TextureFilter {
		Nearest = 0,
		Linear = 1,
		MipMap = 2,
		MipMapNearestNearest = 3,
		MipMapLinearNearest = 4,
		MipMapNearestLinear = 5,
		MipMapLinearLinear = 6,
	}

	public enum TextureWrap {
		MirroredRepeat = 0,
		ClampToEdge = 1,
		Repeat = 2,
	}

	public interface TextureLoader {
		void Load (AtlasPage page, string path);
		void Unload (object texture);
	}
}
