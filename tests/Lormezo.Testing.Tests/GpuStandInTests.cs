/*
 * Tests the stub GPU device. Resources are created on it and commands are recorded on a command
 * buffer, but nothing takes effect until Submit. After that, buffer and texture contents can be
 * read back, and the recorded passes can be inspected with their bindings, draws, dispatches and
 * pushed uniforms. Reading a disposed resource, or a uniform that was never pushed, throws.
 */
using System.Collections.Immutable;
using System.Runtime.InteropServices;
using Lormezo.Gpu;
using Lormezo.ShaderCommon;
using XdlSharp;

namespace Lormezo.Testing.Tests;

public class GpuStandInTests
{
    /// <summary>
    /// A two-float vertex type, small enough to check uploads byte for byte.
    /// </summary>
    private readonly record struct Position(float X, float Y) : IVertexType;

    private readonly StubGpuDevice _device = StubGpuDevice.Create();

    [Fact]
    public void UploadsThroughACopyPassReadBackOnceSubmitted()
    {
        // Buffers are sized in elements: two vertices, three 16-bit indices and two ints.
        var vertices = _device.CreateVertexBufferFor<Position>(2);
        var indices = _device.CreateIndexBuffer(IndexElementSize.SixteenBit, 3);
        var storage = _device.CreateStorageBufferFor<int>(2);
        var texture = _device.CreateTextureArray(new ShortSize(1, 1), 2, TextureFormat.R8G8B8A8Unorm, TextureUsage.Sampler);

        var commandBuffer = _device.AcquireCommandBuffer();
        var copyPass = commandBuffer.BeginCopyPass();
        // Every upload goes into the same copy pass, with bytes taken by reinterpreting typed
        // spans.
        commandBuffer.UploadToBuffer(copyPass, vertices, MemoryMarshal.AsBytes<Position>([new(1, 2), new(3, 4)]));
        commandBuffer.UploadToBuffer(copyPass, indices, MemoryMarshal.AsBytes<ushort>([0, 1, 2]));
        commandBuffer.UploadToBuffer(copyPass, storage, MemoryMarshal.AsBytes<int>([7, 8]));
        // Only layer 1 of the two-layer array is written, leaving layer 0 zero.
        commandBuffer.UploadToTexture(copyPass, texture, [1, 2, 3, 4], layer: 1);
        commandBuffer.EndCopyPass(copyPass);

        // Before Submit the copy pass has not run, so the storage buffer still reads as zeros.
        Assert.Equal([0, 0], _device.ReadStorageBuffer(storage));
        commandBuffer.Submit();

        Assert.Equal([new(1, 2), new(3, 4)], _device.ReadVertexBuffer(vertices));
        // The 16-bit index buffer is read back widened to uint.
        Assert.Equal([0u, 1u, 2u], _device.ReadIndexBuffer(indices));
        Assert.Equal([7, 8], _device.ReadStorageBuffer(storage));
        Assert.Equal([1, 2, 3, 4], _device.ReadTexture(texture, 1));
        Assert.Equal(new byte[4], _device.ReadTexture(texture, 0));
    }

    [Fact]
    public void ARenderPassIsRecordedWithItsBindingsAndDraws()
    {
        var target = _device.CreateTexture(new ShortSize(4, 4), TextureFormat.R8G8B8A8Unorm, TextureUsage.ColorTarget);
        var texture = _device.CreateTexture(new ShortSize(1, 1), TextureFormat.R8G8B8A8Unorm, TextureUsage.Sampler);
        var sampler = _device.CreateSampler(new SamplerConfig(
            TextureFilter.Linear, TextureFilter.Linear, SamplerMipmapMode.Nearest, SamplerAddressMode.Repeat, SamplerAddressMode.Repeat,
            SamplerAddressMode.Repeat, 0, 0, 0, 0, false, CompareOperation.Never, false));
        var pipeline = _device.CreateGraphicsPipeline(default(SDL_GPUGraphicsPipelineCreateInfo));
        var vertices = _device.CreateVertexBufferFor<Position>(3);
        var indices = _device.CreateIndexBuffer(IndexElementSize.ThirtyTwoBit, 3);

        var commandBuffer = _device.AcquireCommandBuffer();
        // Uniform data pushed before the render pass begins is still captured by the draw recorded
        // inside it.
        commandBuffer.PushVertexUniformData(0, 2.5f);
        var renderPass = commandBuffer.BeginRenderPass(
            new RenderPassTargets { ColorTargets = [target], ColorTargetSettings = [new(FColors.Black)] },
            DepthBufferFormat.None, SampleCount.One, target.Size);
        renderPass.BindGraphicsPipeline(pipeline);
        renderPass.BindVertexBuffer(0, vertices);
        renderPass.BindIndexBuffer(indices);
        // Binds the texture and sampler at fragment slot 1, which the draw's FragmentSamplers
        // lists at index 1.
        renderPass.BindFragmentSamplers(1, [texture], sampler);
        renderPass.DrawIndexedPrimitives(3);
        renderPass.End();
        commandBuffer.Submit();

        var recorded = Assert.IsType<StubRenderPass>(Assert.Single(Assert.Single(_device.SubmittedCommandBuffers).RenderPasses));
        Assert.True(recorded.IsEnded);
        Assert.Same(target, Assert.Single(recorded.ColorTargets));
        var draw = Assert.Single(recorded.Draws);
        // DrawIndexedPrimitives given only an index count records one instance.
        Assert.Equal((pipeline, vertices, indices, true, 3u, 1u), (draw.Pipeline, draw.VertexBuffers[0], draw.IndexBuffer, draw.IsIndexed, draw.IndexCount, draw.InstanceCount));
        Assert.Equal(new StubSamplerBinding(texture, sampler), draw.FragmentSamplers[1]);
        Assert.Equal(2.5f, draw.ReadVertexUniform<float>(0));
    }

    [Fact]
    public void AComputeDispatchIsRecordedWithItsBindings()
    {
        var pipeline = _device.CreateComputePipeline(default(SDL_GPUComputePipelineCreateInfo), 1, 1);
        var input = _device.CreateStorageBufferFor<int>(4);
        var output = _device.CreateStorageBufferFor<int>(4);

        var commandBuffer = _device.AcquireCommandBuffer();
        // The output buffer is the only read-write storage buffer and is given when the pass
        // begins; the input is bound read-only afterwards.
        var computePass = commandBuffer.BeginComputePass([], [new(output, false)], new StorageBufferElementSizes([4u]));
        computePass.BindComputePipeline(pipeline);
        computePass.BindReadOnlyStorageBuffers(0, [input]);
        // Pushed after the pipeline is bound but before Dispatch, this uniform appears in that
        // dispatch's recording.
        commandBuffer.PushComputeUniformData(0, 9);
        computePass.Dispatch(2, 3, 1);
        computePass.End();
        commandBuffer.Submit();

        var recorded = Assert.IsType<StubComputePass>(Assert.Single(Assert.Single(_device.SubmittedCommandBuffers).ComputePasses));
        Assert.Same(output, Assert.Single(recorded.ReadWriteStorageBuffers).Buffer);
        var dispatch = Assert.Single(recorded.Dispatches);
        Assert.Equal((pipeline, 2u, 3u, 1u, input), (dispatch.Pipeline, dispatch.GroupCountX, dispatch.GroupCountY, dispatch.GroupCountZ, dispatch.ReadOnlyStorageBuffers[0]));
        Assert.Equal(9, dispatch.ReadUniform<int>(0));
    }

    [Fact]
    public void ReadingWhatIsGoneOrWasNeverPushedThrows()
    {
        var buffer = _device.CreateStorageBufferFor<int>(1);
        buffer.Dispose();
        Assert.Throws<ObjectDisposedException>(() => _device.ReadStorageBuffer(buffer));

        var commandBuffer = _device.AcquireCommandBuffer();
        // A render pass with default targets can still record a draw, but that draw has no
        // fragment uniform to read.
        var renderPass = commandBuffer.BeginRenderPass(default, DepthBufferFormat.None, SampleCount.One, new ShortSize(1, 1));
        renderPass.DrawPrimitives(3);
        commandBuffer.Submit();
        // The pass object returned to the caller is the one the draw was recorded on, so it can be
        // inspected directly.
        var draw = Assert.Single(((StubRenderPass)renderPass).Draws);
        Assert.Throws<InvalidOperationException>(() => draw.ReadFragmentUniform<float>(0));
    }
}
