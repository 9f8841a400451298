using XdlSharp;
namespace Lormezo.Testing
{
    /// <summary>Simulates a <see cref="Lormezo.Gpu.CopyPass"/>.</summary>
    internal sealed class StubCopyPass : Gpu.CopyPass
    {
        /// <summary>Initializes this pass.</summary>
        /// <param name="gpuDevice">The owning device.</param>
        /// <param name="commandBuffer">Records operations.</param>
        internal StubCopyPass(StubGpuDevice gpuDevice, StubCommandBuffer commandBuffer) : base(gpuDevice) => this._commandBuffer = commandBuffer;
        /// <inheritdoc />
        internal override void UploadToBufferCore(ReadOnlySpan<byte> data, Pointer<SDL_GPUBuffer> buffer, bool cycle) => this._commandBuffer.AddUpload(new StubUpload(false, StubGpuDevice.HandleOf(buffer), 0u, data.ToArray()));
        /// <inheritdoc />
        internal override void UploadToTextureCore(ReadOnlySpan<byte> data, Pointer<SDL_GPUTexture> texture, uint layer, uint width, uint height) => this._commandBuffer.AddUpload(new StubUpload(true, StubGpuDevice.HandleOf(texture), layer, data.ToArray()));
        /// <inheritdoc />
        internal override void EndCore()
        {
        }
        /// <summary>Records operations.</summary>
        private readonly StubCommandBuffer _commandBuffer;
    }
}
