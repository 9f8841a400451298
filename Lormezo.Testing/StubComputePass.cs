using System.Collections.Immutable;
using Lormezo.Gpu;
using Lormezo.ShaderCommon;
// ReSharper disable UnusedParameter.Global UnusedAutoPropertyAccessor.Global UnusedMember.Global
namespace Lormezo.Testing
{
    /// <summary>Simulates a <see cref="ComputePass"/>.</summary>
    public sealed class StubComputePass : ComputePass
    {
        /// <summary>Initializes this pass.</summary>
        /// <param name="commandBuffer">Supplies the command buffer's pushed uniforms.</param>
        /// <param name="readWriteStorageTextures">The texture's storage bindings.</param>
        /// <param name="readWriteStorageBuffers">The buffer's storage bindings.</param>
        /// <param name="readWriteStorageBufferElementSizes">The buffer's element sizes.</param>
        internal StubComputePass(StubCommandBuffer commandBuffer, ReadOnlySpan<StorageTextureReadWriteBinding> readWriteStorageTextures, ReadOnlySpan<StorageBufferReadWriteBinding> readWriteStorageBuffers, StorageBufferElementSizes readWriteStorageBufferElementSizes) : base((uint)readWriteStorageTextures.Length, (uint)readWriteStorageBuffers.Length, readWriteStorageBufferElementSizes)
        {
            // The command buffer is kept rather than its uniforms, so each dispatch reads whatever
            // was pushed at the moment it is recorded.
            this._commandBuffer = commandBuffer;
            // The spans are copied because a span cannot outlive the call; the arrays keep the
            // bindings for later assertions.
            this.ReadWriteStorageTextures = readWriteStorageTextures.ToArray();
            this.ReadWriteStorageBuffers = readWriteStorageBuffers.ToArray();
        }
        /// <summary>Gets the texture's storage bindings.</summary>
        public IReadOnlyList<StorageTextureReadWriteBinding> ReadWriteStorageTextures
        {
            // Fixed for the pass's lifetime, unlike the read-only bindings, which can change
            // between dispatches.
            get;
        }
        /// <summary>Gets the buffer's storage bindings.</summary>
        public IReadOnlyList<StorageBufferReadWriteBinding> ReadWriteStorageBuffers
        {
            get;
        }
        /// <summary>Gets the dispatches this pass has recorded.</summary>
        public IReadOnlyList<StubDispatch> Dispatches => this._dispatches;
        /// <summary>Gets a value indicating whether this pass has ended.</summary>
        public bool IsEnded
        {
            // Set by ending the pass; nothing here stops further dispatches after it is set.
            get;
            // Only the base class's end path sets this, through the EndCore override.
            private set;
        }
        /// <inheritdoc />
        internal override void BindComputePipelineCore(ComputePipeline pipeline) => this._pipeline = pipeline;
        /// <inheritdoc />
        internal override void BindSamplersCore(uint slot, ReadOnlySpan<Texture> textures, Sampler sampler) => this._samplers = StubBindings.BindSamplers(this._samplers, slot, textures, sampler);
        /// <inheritdoc />
        internal override void BindReadOnlyStorageTexturesCore(uint slot, ReadOnlySpan<Texture> textures) => this._readOnlyStorageTextures = StubBindings.Bind(this._readOnlyStorageTextures, slot, textures);
        /// <inheritdoc />
        internal override void BindReadOnlyStorageBuffersCore(uint slot, ReadOnlySpan<GpuStorageBuffer> buffers) => this._readOnlyStorageBuffers = StubBindings.Bind(this._readOnlyStorageBuffers, slot, buffers);
        /// <inheritdoc />
        internal override void DispatchCore(uint groupCountX, uint groupCountY, uint groupCountZ) => this._dispatches.Add(this.CreateDispatch(groupCountX, groupCountY, groupCountZ, null, 0u));
        /// <inheritdoc />
        internal override void DispatchIndirectCore(GpuStorageBuffer buffer, uint offset) => this._dispatches.Add(this.CreateDispatch(0u, 0u, 0u, buffer, offset));
        /// <inheritdoc />
        internal override void EndCore() => this.IsEnded = true;
        /// <summary>Snapshots this pass's current bindings as a dispatch.</summary>
        /// <param name="groupCountX">The dispatch's X size.</param>
        /// <param name="groupCountY">The dispatch's Y size.</param>
        /// <param name="groupCountZ">The dispatch's Z size.</param>
        /// <param name="indirectBuffer">The indirect dispatch's buffer.</param>
        /// <param name="indirectOffset">The indirect dispatch's offset.</param>
        private StubDispatch CreateDispatch(uint groupCountX, uint groupCountY, uint groupCountZ, GpuStorageBuffer? indirectBuffer, uint indirectOffset) => new()
        {
            Pipeline = this._pipeline,
            GroupCountX = groupCountX,
            GroupCountY = groupCountY,
            GroupCountZ = groupCountZ,
            IndirectBuffer = indirectBuffer,
            IndirectOffset = indirectOffset,
            Samplers = this._samplers,
            ReadOnlyStorageTextures = this._readOnlyStorageTextures,
            ReadOnlyStorageBuffers = this._readOnlyStorageBuffers,
            Uniforms = this._commandBuffer.ComputeUniforms
        };
        /// <summary>Supplies the command buffer's pushed uniforms.</summary>
        private readonly StubCommandBuffer _commandBuffer;
        /// <summary>The dispatches this pass has recorded.</summary>
        private readonly List<StubDispatch> _dispatches = [];
        /// <summary>The bound pipeline.</summary>
        private ComputePipeline? _pipeline;
        /// <summary>The bound samplers.</summary>
        private ImmutableDictionary<uint, StubSamplerBinding> _samplers = ImmutableDictionary<uint, StubSamplerBinding>.Empty;
        /// <summary>The bound read-only storage textures.</summary>
        private ImmutableDictionary<uint, Texture> _readOnlyStorageTextures = ImmutableDictionary<uint, Texture>.Empty;
        /// <summary>The bound read-only storage buffers.</summary>
        private ImmutableDictionary<uint, GpuStorageBuffer> _readOnlyStorageBuffers = ImmutableDictionary<uint, GpuStorageBuffer>.Empty;
    }
}
