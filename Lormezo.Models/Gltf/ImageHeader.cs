using System.Buffers.Binary;
using System.IO;

namespace Lormezo.Models.Gltf;

/// <summary>Reads the dimensions a glTF file states of an image it embeds.</summary>
internal static class ImageHeader
{
	/// <summary>The largest width or height of an image, in pixels.</summary>
	/// <remarks>Decoding the largest texture <see cref="GltfMaterialReader"/> accepts as 4 bytes a pixel allocates 1 GiB; anything the engine draws with is well below this.</remarks>
	public const int MaxSide = 16384;

	/// <summary>The most pixels an image's texture may have, over all of its mipmap levels.</summary>
	/// <remarks>The decoded texture allocates 4 bytes a pixel; 268,435,456 pixels is the 1 GiB of an image <see cref="MaxSide"/> pixels on each side.</remarks>
	public const long MaxTotalPixels = 256L * 1024 * 1024;

	/// <summary>The eight bytes that begin every PNG file.</summary>
	private static ReadOnlySpan<byte> PngSignature => [137, 80, 78, 71, 13, 10, 26, 10];

	/// <summary>Reads the width and height an image's data states for itself.</summary>
	/// <returns>The width and the height, in pixels.</returns>
	/// <exception cref="InvalidDataException">The data is not the kind of image its type says, or a side is outside <c>1..MaxSide</c>.</exception>
	public static (int Width, int Height) Check(ReadOnlySpan<byte> image, string mimeType, string name)
	{
		// Any type other than PNG is read as JPEG.
		var (width, height) = mimeType == "image/png" ? ReadPngSize(image, name) : ReadJpegSize(image, name);
		// The upper bound also keeps the clamped PNG sides, which can be as large as int.MaxValue,
		// from getting through.
		if (width is < 1 or > MaxSide || height is < 1 or > MaxSide)
		{
			throw new InvalidDataException($"{name}: the image is {width}x{height} pixels; each side must be between 1 and {MaxSide}.");
		}

		return (width, height);
	}

	/// <summary>Reads the dimensions from a PNG file's first chunk, which is its header.</summary>
	/// <returns>The width and the height.</returns>
	/// <exception cref="InvalidDataException">The data is not a PNG file, or its first chunk is not its header.</exception>
	private static (int Width, int Height) ReadPngSize(ReadOnlySpan<byte> image, string name)
	{
		// The signature and the length of the header chunk are the twelve bytes before its tag; its data follows the tag.
		if (image.Length < 24 || !image.StartsWith(PngSignature) || !image.Slice(12, 4).SequenceEqual("IHDR"u8))
		{
			throw new InvalidDataException(name + ": the data is not a PNG image, as its mimeType says.");
		}

		uint width = BinaryPrimitives.ReadUInt32BigEndian(image.Slice(16));
		uint height = BinaryPrimitives.ReadUInt32BigEndian(image.Slice(20));
		// The values are clamped rather than cast, so a side of 2^31 or more becomes int.MaxValue
		// and is then rejected, instead of becoming negative.
		return ((int)Math.Min(width, int.MaxValue), (int)Math.Min(height, int.MaxValue));
	}

	/// <summary>Reads the dimensions from a JPEG file's frame header, which it carries before its image data.</summary>
	/// <returns>The width and the height.</returns>
	/// <exception cref="InvalidDataException">The data is not a JPEG file, or carries no frame header before its image data.</exception>
	/// <remarks>
	/// Segments are walked up to the start of the image data; a frame header after it is not looked for.
	/// </remarks>
	private static (int Width, int Height) ReadJpegSize(ReadOnlySpan<byte> image, string name)
	{
		// Every JPEG file begins with an SOI marker, FF D8.
		if (image.Length < 4 || image[0] != 0xFF || image[1] != 0xD8)
		{
			throw new InvalidDataException(name + ": the data is not a JPEG image, as its mimeType says.");
		}

		int index = 2;
		while (index + 4 <= image.Length)
		{
			if (image[index] != 0xFF)
			{
				throw new InvalidDataException($"{name}: the JPEG image has no marker at byte {index}.");
			}

			byte code = image[index + 1];
			// An FF byte may be followed by fill bytes of FF; each one is skipped until the marker
			// code is reached.
			if (code == 0xFF)
			{
				index++;
				continue;
			}

			// RST0 - RST7 and the standalone markers carry no length.
			if (code is >= 0xD0 and <= 0xD7 or 0x01)
			{
				index += 2;
				continue;
			}

			// An end of image or a start of scan before any frame header means there is no frame header to read.
			if (code is 0xD9 or 0xDA)
			{
				break;
			}

			// The loop condition ensures that both length bytes are present.
			int length = BinaryPrimitives.ReadUInt16BigEndian(image.Slice(index + 2));
			// A segment's length counts its length field: a length of zero or one would point back
			// before the segment itself.
			if (length < 2)
			{
				throw new InvalidDataException($"{name}: the JPEG segment at byte {index} has a length of {length}.");
			}

			// A start of frame marker: C0 to CF, other than DHT, JPG and DAC.
			if (code is >= 0xC0 and <= 0xCF && code is not (0xC4 or 0xC8 or 0xCC))
			{
				// The precision, the height and the width are within the frame header's first nine bytes.
				if (length < 7 || index + 9 > image.Length)
				{
					break;
				}

				// The frame header holds the height before the width, so the width is read from
				// the later offset.
				return (BinaryPrimitives.ReadUInt16BigEndian(image.Slice(index + 7)), BinaryPrimitives.ReadUInt16BigEndian(image.Slice(index + 5)));
			}

			// A length that goes past the end of the data ends the loop, and the image is then
			// reported as having no frame header.
			index += 2 + length;
		}

		throw new InvalidDataException(name + ": the JPEG image has no frame header before its image data.");
	}
}
