using XdlSharp;

namespace Lormezo.Headless;

/// <summary>
/// Writes <see cref="Content.Image"/>s to disk as PNGs through SDL_image.
/// </summary>
internal class SdlImageWriter : IImageWriter
{
	public unsafe void SavePng(Content.Image image, string path)
	{
		ArgumentNullException.ThrowIfNull(image);
		ArgumentException.ThrowIfNullOrEmpty(path);

		var (width, height) = image.Size;
		var data = image.Data;
		var format = image.PixelFormat;
		var pitch = Content.ImageSurfaces.GetPackedPitch(image);

		// Resolving the full path first stops a bare file name from yielding an empty directory
		// name, which CreateDirectory rejects.
		var directory = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path));

		if (directory is not null)
		{
			System.IO.Directory.CreateDirectory(directory);
		}

		// Pins the pixel data so it cannot move while SDL holds the pointer.
		fixed (byte* pixels = &data.GetPinnableReference())
		{
			// SDL_CreateSurfaceFrom references the pixels without copying, which is fine here:
			// SDL_image encodes synchronously and the pixels outlive the call.
			var surface = Xdl.SDL_CreateSurfaceFrom(width, height, format, (nint)pixels, pitch);

			if (surface.IsNull)
			{
				throw new InvalidOperationException("SDL_CreateSurfaceFrom failed: " + SdlError.GetError());
			}

			try
			{
				using var pathUtf8 = new NullTerminatedUtf8(path);

				if (!Xdl.IMG_SavePNG(surface, pathUtf8.Span))
				{
					throw new System.IO.IOException("IMG_SavePNG failed for '" + path + "': " + SdlError.GetError());
				}
			}
			finally
			{
				// Runs even when saving fails, so the surface is never leaked.
				Xdl.SDL_DestroySurface(surface);
			}
		}
	}
}
