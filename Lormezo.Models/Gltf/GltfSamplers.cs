using System.IO;
using Lormezo.Gpu;

namespace Lormezo.Models.Gltf;

/// <summary>Converts the filters and the wrap modes a file sets to the Vulkan samplers a texture is drawn with.</summary>
/// <remarks>glTF has no wrap mode that mirrors only once, so mirrored repeat is the nearest of Vulkan's two mirrored modes.</remarks>
internal static class GltfSamplers
{
	/// <summary>Filter with the nearest texel.</summary>
	private const int Nearest = 9728;

	/// <summary>Filter with a weighted average of the four nearest texels.</summary>
	private const int Linear = 9729;

	/// <summary>Minify with the nearest texel of the nearest mip level.</summary>
	private const int NearestMipmapNearest = 9984;

	/// <summary>Minify with a weighted average of the four nearest texels of the nearest mip level.</summary>
	private const int LinearMipmapNearest = 9985;

	/// <summary>Minify with the nearest texel of each of the two nearest mip levels, averaged.</summary>
	private const int NearestMipmapLinear = 9986;

	/// <summary>Minify with a weighted average of the four nearest texels of each of the two nearest mip levels, averaged.</summary>
	private const int LinearMipmapLinear = 9987;

	/// <summary>Wrap by clamping to the edge.</summary>
	private const int ClampToEdge = 33071;

	/// <summary>Wrap by mirroring at every multiple of the size.</summary>
	private const int MirroredRepeat = 33648;

	/// <summary>Wrap by repeating.</summary>
	private const int Repeat = 10497;

	/// <summary>The sampler of a texture that names none.</summary>
	/// <remarks>Linear filtering with the nearest mip level, and repeat addressing; 1000, Vulkan's LOD_CLAMP_NONE, leaves every mip level in reach.</remarks>
	public static SamplerConfig Default { get; } = new(
		magFilter: TextureFilter.Linear,
		minFilter: TextureFilter.Linear,
		mipmapMode: SamplerMipmapMode.Nearest,
		addressModeU: SamplerAddressMode.Repeat,
		addressModeV: SamplerAddressMode.Repeat,
		addressModeW: SamplerAddressMode.ClampToEdge,
		mipLodBias: 0,
		minLod: 0,
		maxLod: 1000,
		maxAnisotropy: 0,
		anisotropyEnabled: false,
		compareOperation: CompareOperation.Never,
		compareEnabled: false);

	/// <summary>Converts a sampler the file defines to the sampler of the Vulkan texture its images are drawn with.</summary>
	/// <returns>The sampler.</returns>
	/// <exception cref="InvalidDataException"><paramref name="sampler"/> sets a filter or a wrap mode glTF does not define.</exception>
	/// <remarks>Only the filters and the wrap modes of <paramref name="sampler"/> affect it; its name does not.</remarks>
	public static SamplerConfig ToSamplerConfig(GltfSamplerDto sampler, string name)
	{
		// A missing filter, which is null, is read as linear, which is what Default already holds.
		var config = Default with
		{
			MagFilter = sampler.MagFilter switch
			{
				Nearest => TextureFilter.Nearest,
				Linear or null => TextureFilter.Linear,
				_ => throw new InvalidDataException($"{name}: magFilter {sampler.MagFilter} is not a glTF magnification filter."),
			},
		};

		// Vulkan sets the mipmap mode separately from the filter, so only the texel part of the
		// minification filter is taken; the mipmap mode stays as Default sets it.
		return config with
		{
			MinFilter = sampler.MinFilter switch
			{
				Nearest or NearestMipmapNearest or NearestMipmapLinear => TextureFilter.Nearest,
				Linear or LinearMipmapNearest or LinearMipmapLinear or null => TextureFilter.Linear,
				_ => throw new InvalidDataException($"{name}: minFilter {sampler.MinFilter} is not a glTF minification filter."),
			},
			AddressModeU = ToAddressMode(sampler.WrapS, name, "wrapS"),
			AddressModeV = ToAddressMode(sampler.WrapT, name, "wrapT"),
		};
	}

	/// <summary>Converts a wrap mode glTF defines to the address mode of a Vulkan sampler.</summary>
	/// <returns>The address mode.</returns>
	/// <exception cref="InvalidDataException"><paramref name="wrap"/> is not a glTF wrap mode.</exception>
	private static SamplerAddressMode ToAddressMode(int? wrap, string name, string property) => wrap switch
	{
		Repeat or null => SamplerAddressMode.Repeat,
		ClampToEdge => SamplerAddressMode.ClampToEdge,
		MirroredRepeat => SamplerAddressMode.MirrorRepeat,
		_ => throw new InvalidDataException($"{name}: {property} {wrap} is not a glTF wrap mode."),
	};
}
