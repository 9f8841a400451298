using System.Collections.Immutable;
using Lormezo.Gpu;
// ReSharper disable PropertyCanBeMadeInitOnly.Global UnusedMember.Global
namespace Lormezo.Testing
{
    /// <summary>Represents one recorded draw call.</summary>
    public sealed class StubDraw
    {
        /// <summary>Initializes this draw.</summary>
        internal StubDraw()
        {
        }
        /// <summary>Gets the bound graphics pipeline.</summary>
        public GraphicsPipeline? Pipeline
        {
            // Null when a draw is recorded before any pipeline is bound.
            get;
            internal init;
        }
        /// <summary>Gets this call's bound vertex buffers, by slot.</summary>
        public IReadOnlyDictionary<uint, GpuVertexBuffer?> VertexBuffers
        {
            // A slot can map to null, so a present key does not by itself mean a buffer was bound
            // there.
            get;
            internal init;
        } = ImmutableDictionary<uint, GpuVertexBuffer?>.Empty;
        /// <summary>Gets the bound index buffer, if this call was indexed.</summary>
        public GpuIndexBuffer? IndexBuffer
        {
            // Null for a non-indexed draw; IsIndexed is the flag to test.
            get;
            internal init;
        }
        /// <summary>Gets a value indicating whether this call was indexed.</summary>
        public bool IsIndexed
        {
            get;
            internal init;
        }
        /// <summary>Gets the number of vertices this call draws unless indexed.</summary>
        public uint VertexCount
        {
            // Meaningful only when IsIndexed is false; IndexCount and FirstIndex apply otherwise.
            get;
            internal init;
        }
        /// <summary>Gets the number of indices this call draws when indexed.</summary>
        public uint IndexCount
        {
            // Meaningful only when IsIndexed is true.
            get;
            internal init;
        }
        /// <summary>Gets the first index this call draws when indexed.</summary>
        public uint FirstIndex
        {
            get;
            internal init;
        }
        /// <summary>Gets the number of instances this call draws.</summary>
        public uint InstanceCount
        {
            get;
            internal init;
        }
        /// <summary>Gets the scissor in effect, if any.</summary>
        public Rectangle? Scissor
        {
            // Null means no scissor was in effect for this draw.
            get;
            internal init;
        }
        /// <summary>Gets the stencil reference in effect.</summary>
        public byte StencilReference
        {
            get;
            internal init;
        }
        /// <summary>Gets this call's vertex-stage samplers, by slot.</summary>
        public IReadOnlyDictionary<uint, StubSamplerBinding> VertexSamplers
        {
            // The vertex and fragment stages keep separate maps, so the same slot number can hold
            // different samplers in each.
            get;
            internal init;
        } = ImmutableDictionary<uint, StubSamplerBinding>.Empty;
        /// <summary>Gets this call's fragment-stage samplers, by slot.</summary>
        public IReadOnlyDictionary<uint, StubSamplerBinding> FragmentSamplers
        {
            get;
            internal init;
        } = ImmutableDictionary<uint, StubSamplerBinding>.Empty;
        /// <summary>Gets this call's vertex-stage storage buffers, by slot.</summary>
        public IReadOnlyDictionary<uint, GpuStorageBuffer?> VertexStorageBuffers
        {
            // As with vertex buffers, a key present with a null value differs from a missing key.
            get;
            internal init;
        } = ImmutableDictionary<uint, GpuStorageBuffer?>.Empty;
        /// <summary>Gets this call's fragment-stage storage buffers, by slot.</summary>
        public IReadOnlyDictionary<uint, GpuStorageBuffer?> FragmentStorageBuffers
        {
            get;
            internal init;
        } = ImmutableDictionary<uint, GpuStorageBuffer?>.Empty;
        /// <summary>Supplies the pushed vertex uniforms.</summary>
        internal StubUniforms VertexUniforms
        {
            // Internal so tests read uniforms only through the checked Has and Read methods, which
            // name the stage.
            get;
            init;
        } = StubUniforms.Empty;
        /// <summary>Supplies the pushed fragment uniforms.</summary>
        internal StubUniforms FragmentUniforms
        {
            get;
            init;
        } = StubUniforms.Empty;
        /// <summary>Gets a value indicating whether the vertex-stage uniform was pushed.</summary>
        /// <param name="slot">The slot to query.</param>
        public bool HasVertexUniform(uint slot) => this.VertexUniforms.Contains(slot);
        /// <summary>Gets a value indicating whether the fragment-stage uniform was pushed.</summary>
        /// <param name="slot">The slot to query.</param>
        public bool HasFragmentUniform(uint slot) => this.FragmentUniforms.Contains(slot);
        /// <summary>Reads the vertex-stage uniform.</summary>
        /// <param name="slot">The slot to read.</param>
        /// <typeparam name="T">The uniform's type.</typeparam>
        public T ReadVertexUniform<T>(uint slot) where T : unmanaged => this.VertexUniforms.Read<T>(slot, "Vertex");
        /// <summary>Reads the fragment-stage uniform.</summary>
        /// <param name="slot">The slot to read.</param>
        /// <typeparam name="T">The uniform's type.</typeparam>
        public T ReadFragmentUniform<T>(uint slot) where T : unmanaged => this.FragmentUniforms.Read<T>(slot, "Fragment");
    }
}
