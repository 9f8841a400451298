/*
 * Records draws into a render pass. Each public method forwards unchanged to an abstract Core
 * method that a backend such as SdlRenderPass implements, so whatever the Bind and Set calls bound
 * is what the next DrawPrimitives or DrawIndexedPrimitives uses. The pass keeps the command buffer
 * it was begun on, along with the depth format, sample count and target size it was begun with;
 * End closes it, and nothing more may be recorded after that.
 */
namespace Lormezo.Gpu;

/// <summary>
/// Draws into the targets of a command buffer's render pass, with the state bound before each draw.
/// </summary>
public abstract class RenderPass
{
    /// <summary>
    /// private protected means only derived classes in this assembly can make a pass, so a pass
    /// only comes from a backend.
    /// </summary>
    private protected RenderPass(CommandBuffer commandBuffer, DepthBufferFormat depthBufferFormat, SampleCount sampleCount, ShortSize targetSize)
    {
        CommandBuffer = commandBuffer;
        DepthBufferFormat = depthBufferFormat;
        SampleCount = sampleCount;
        TargetSize = targetSize;
    }

    internal CommandBuffer CommandBuffer { get; }

    internal DepthBufferFormat DepthBufferFormat { get; }

    internal SampleCount SampleCount { get; }

    internal ShortSize TargetSize { get; }

    public void BindGraphicsPipeline(GraphicsPipeline graphicsPipeline) => BindGraphicsPipelineCore(graphicsPipeline);

    /// <summary>
    /// This takes the non-generic GpuVertexBuffer, so a buffer of any vertex type binds; the SDL
    /// backend binds it at byte offset 0.
    /// </summary>
    public void BindVertexBuffer(uint slot, GpuVertexBuffer buffer) => BindVertexBufferCore(slot, buffer);

    public void BindIndexBuffer(GpuIndexBuffer buffer) => BindIndexBufferCore(buffer);

    /// <summary>
    /// Binds each of <paramref name="textures"/>, read with <paramref name="sampler"/>, to the vertex
    /// sampler slots from <paramref name="slot"/> on.
    /// </summary>
    public void BindVertexSamplers(uint slot, ReadOnlySpan<Texture> textures, Sampler sampler) => BindVertexSamplersCore(slot, textures, sampler);

    /// <inheritdoc cref="BindVertexSamplers" />
    public void BindFragmentSamplers(uint slot, ReadOnlySpan<Texture> textures, Sampler sampler) => BindFragmentSamplersCore(slot, textures, sampler);

    /// <summary>
    /// As with samplers, buffer i of the span goes to slot slot + i.
    /// </summary>
    public void BindVertexStorageBuffers(uint slot, ReadOnlySpan<GpuStorageBuffer> buffers) => BindVertexStorageBuffersCore(slot, buffers);

    public void BindFragmentStorageBuffers(uint slot, ReadOnlySpan<GpuStorageBuffer> buffers) => BindFragmentStorageBuffersCore(slot, buffers);

    public void SetStencilReference(byte reference) => SetStencilReferenceCore(reference);

    public void SetScissor(Rectangle scissor) => SetScissorCore(scissor);

    /// <summary>
    /// With the default instanceCount of 1, the vertices are drawn once; the SDL backend always
    /// starts at vertex 0 and instance 0.
    /// </summary>
    public void DrawPrimitives(uint vertexCount, uint instanceCount = 1) => DrawPrimitivesCore(vertexCount, instanceCount);

    /// <summary>
    /// firstIndex counts indices into the bound index buffer, not bytes; the index width comes from
    /// that buffer's ElementSize.
    /// </summary>
    public void DrawIndexedPrimitives(uint indexCount, uint instanceCount = 1, uint firstIndex = 0) =>
        DrawIndexedPrimitivesCore(indexCount, instanceCount, firstIndex);

    /// <summary>
    /// After End, binds and draws on this pass must not be recorded.
    /// </summary>
    public void End() => EndCore();

    internal abstract void BindGraphicsPipelineCore(GraphicsPipeline graphicsPipeline);

    internal abstract void BindVertexBufferCore(uint slot, GpuVertexBuffer buffer);

    internal abstract void BindIndexBufferCore(GpuIndexBuffer buffer);

    internal abstract void BindVertexSamplersCore(uint slot, ReadOnlySpan<Texture> textures, Sampler sampler);

    internal abstract void BindFragmentSamplersCore(uint slot, ReadOnlySpan<Texture> textures, Sampler sampler);

    internal abstract void BindVertexStorageBuffersCore(uint slot, ReadOnlySpan<GpuStorageBuffer> buffers);

    internal abstract void BindFragmentStorageBuffersCore(uint slot, ReadOnlySpan<GpuStorageBuffer> buffers);

    internal abstract void SetStencilReferenceCore(byte reference);

    internal abstract void SetScissorCore(Rectangle scissor);

    internal abstract void DrawPrimitivesCore(uint vertexCount, uint instanceCount);

    internal abstract void DrawIndexedPrimitivesCore(uint indexCount, uint instanceCount, uint firstIndex);

    internal abstract void EndCore();
}
