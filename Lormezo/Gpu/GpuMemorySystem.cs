using System.Runtime.InteropServices;
using Lormezo.Content;

namespace Lormezo.Gpu;

/// <summary>
/// Makes buffers and textures on the GPU device filled with data, each upload recorded in a copy pass
/// of its own command buffer and submitted at once.
/// </summary>
public sealed class GpuMemorySystem
{
    private readonly GpuDevice _gpuDevice;

    internal GpuMemorySystem(GpuDevice gpuDevice)
    {
        _gpuDevice = gpuDevice;
    }

    public GpuVertexBuffer<T> CreateVertexBuffer<T>(ReadOnlySpan<T> vertices) where T : unmanaged, IVertexType
    {
        var buffer = _gpuDevice.CreateVertexBufferFor<T>(vertices.Length);
        Upload(buffer, MemoryMarshal.AsBytes(vertices), cycle: false);
        return buffer;
    }

    public GpuIndexBuffer CreateIndexBuffer(ReadOnlySpan<ushort> indices)
    {
        var buffer = _gpuDevice.CreateIndexBuffer(IndexElementSize.SixteenBit, indices.Length);
        Upload(buffer, MemoryMarshal.AsBytes(indices), cycle: false);
        return buffer;
    }

    public GpuIndexBuffer CreateIndexBuffer(ReadOnlySpan<uint> indices)
    {
        var buffer = _gpuDevice.CreateIndexBuffer(IndexElementSize.ThirtyTwoBit, indices.Length);
        Upload(buffer, MemoryMarshal.AsBytes(indices), cycle: false);
        return buffer;
    }

    public GpuStorageBuffer<T> CreateStorageBuffer<T>(ReadOnlySpan<T> elements) where T : unmanaged
    {
        var buffer = _gpuDevice.CreateStorageBufferFor<T>(elements.Length);
        Upload(buffer, MemoryMarshal.AsBytes(elements), cycle: false);
        return buffer;
    }

    /// <summary>
    /// Replaces the elements of <paramref name="buffer"/>; draws already recorded go on reading the
    /// old ones.
    /// </summary>
    public void UpdateStorageBuffer<T>(GpuStorageBuffer<T> buffer, ReadOnlySpan<T> elements) where T : unmanaged =>
        Upload(buffer, MemoryMarshal.AsBytes(elements), cycle: true);

    /// <summary>
    /// Makes a texture that shaders sample, of <paramref name="image"/>'s size, holding its pixels as
    /// <paramref name="format"/>.
    /// </summary>
    public Texture CreateTexture(Image image, TextureFormat format)
    {
        var texture = _gpuDevice.CreateTexture(image.Size, format, TextureUsage.Sampler);
        var commandBuffer = _gpuDevice.AcquireCommandBuffer();
        var copyPass = commandBuffer.BeginCopyPass();
        commandBuffer.UploadToTexture(copyPass, texture, image.Data);
        commandBuffer.EndCopyPass(copyPass);
        commandBuffer.Submit();
        return texture;
    }

    private void Upload(GpuBuffer buffer, ReadOnlySpan<byte> data, bool cycle)
    {
        var commandBuffer = _gpuDevice.AcquireCommandBuffer();
        var copyPass = commandBuffer.BeginCopyPass();
        commandBuffer.UploadToBuffer(copyPass, buffer, data, cycle);
        commandBuffer.EndCopyPass(copyPass);
        commandBuffer.Submit();
    }
}
