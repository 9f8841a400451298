namespace Lormezo.Gpu;

/// <summary>
/// The textures a render pass draws into.
/// </summary>
public readonly ref struct RenderPassTargets
{
    public ReadOnlySpan<Texture> ColorTargets { get; init; }

    /// <summary>
    /// Gets the settings for each color target, parallel to <see cref="ColorTargets"/>.
    /// </summary>
    public ReadOnlySpan<ColorTargetSettings> ColorTargetSettings { get; init; }

    /// <summary>
    /// Gets the textures multisampled color targets resolve into, parallel to
    /// <see cref="ColorTargets"/>, or none.
    /// </summary>
    public ReadOnlySpan<Texture> ResolveTextures { get; init; }

    public Texture? DepthBuffer { get; init; }

    public DepthBufferSettings DepthBufferSettings { get; init; }
}

/// <summary>
/// How a render pass starts on a color target: cleared to <paramref name="ClearColor"/>, or with its
/// contents kept where that is <see langword="null"/>.
/// </summary>
public readonly record struct ColorTargetSettings(FColor? ClearColor);

/// <summary>
/// How a render pass starts on its depth buffer: cleared to <paramref name="ClearDepth"/>, or with its
/// contents kept where that is <see langword="null"/>.
/// </summary>
public readonly record struct DepthBufferSettings(float? ClearDepth);

/// <summary>
/// A texture a compute pass writes, bound for the whole pass.
/// </summary>
public readonly record struct StorageTextureReadWriteBinding(Texture Texture, bool Cycle);

/// <summary>
/// A storage buffer a compute pass writes, bound for the whole pass.
/// </summary>
public readonly record struct StorageBufferReadWriteBinding(GpuStorageBuffer Buffer, bool Cycle);
