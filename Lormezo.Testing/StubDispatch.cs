using System.Collections.Immutable;
using Lormezo.Gpu;
// ReSharper disable PropertyCanBeMadeInitOnly.Global UnusedMember.Global
namespace Lormezo.Testing
{
    /// <summary>Represents one compute dispatch.</summary>
    public sealed class StubDispatch
    {
        /// <summary>Initializes this dispatch.</summary>
        internal StubDispatch()
        {
        }
        /// <summary>Gets the bound compute pipeline.</summary>
        public ComputePipeline? Pipeline
        {
            // Null when a dispatch is recorded before any pipeline is bound.
            get;
            internal init;
        }
        /// <summary>Gets the dispatch's X size.</summary>
        public uint GroupCountX
        {
            // Zero for an indirect dispatch, whose group counts live in the indirect buffer
            // instead.
            get;
            internal init;
        }
        /// <summary>Gets the dispatch's Y size.</summary>
        public uint GroupCountY
        {
            get;
            internal init;
        }
        /// <summary>Gets the dispatch's Z size.</summary>
        public uint GroupCountZ
        {
            get;
            internal init;
        }
        /// <summary>Gets the indirect dispatch's buffer.</summary>
        public GpuStorageBuffer? IndirectBuffer
        {
            // Null for a direct dispatch; set only by an indirect one.
            get;
            internal init;
        }
        /// <summary>Gets the indirect dispatch's offset.</summary>
        public uint IndirectOffset
        {
            // Zero for a direct dispatch, so check IndirectBuffer rather than this offset to tell
            // the two kinds apart.
            get;
            internal init;
        }
        /// <summary>Gets this dispatch's bound samplers, by slot.</summary>
        public IReadOnlyDictionary<uint, StubSamplerBinding> Samplers
        {
            // Holds the immutable map the pass had at dispatch time, so later bindings on the pass
            // never change a recorded dispatch.
            get;
            internal init;
        } = ImmutableDictionary<uint, StubSamplerBinding>.Empty;
        /// <summary>Gets this dispatch's bound read-only storage textures, by slot.</summary>
        public IReadOnlyDictionary<uint, Texture> ReadOnlyStorageTextures
        {
            get;
            internal init;
        } = ImmutableDictionary<uint, Texture>.Empty;
        /// <summary>Gets this dispatch's bound read-only storage buffers, by slot.</summary>
        public IReadOnlyDictionary<uint, GpuStorageBuffer> ReadOnlyStorageBuffers
        {
            get;
            internal init;
        } = ImmutableDictionary<uint, GpuStorageBuffer>.Empty;
        /// <summary>Supplies the pushed uniforms.</summary>
        internal StubUniforms Uniforms
        {
            // Kept internal so tests read uniforms only through HasUniform and ReadUniform, which
            // check the stage and slot.
            get;
            init;
        } = StubUniforms.Empty;
        /// <summary>Gets a value indicating whether the uniform was pushed.</summary>
        /// <param name="slot">The slot to query.</param>
        public bool HasUniform(uint slot) => this.Uniforms.Contains(slot);
        /// <summary>Reads the uniform.</summary>
        /// <param name="slot">The slot to read.</param>
        /// <typeparam name="T">The uniform's type.</typeparam>
        public T ReadUniform<T>(uint slot) where T : unmanaged => this.Uniforms.Read<T>(slot, "Compute");
    }
}
