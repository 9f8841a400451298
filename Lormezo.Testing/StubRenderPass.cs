using System.Collections.Immutable;
using Lormezo.Gpu;
using XdlSharp;

namespace Lormezo.Testing;

/// <summary>
/// A headless render pass that records every state it is bound with and every draw
/// it issues, so tests can assert on what a frame contains: the bound pipeline,
/// vertex and index buffers, samplers, storage buffers, scissor, stencil reference,
/// draw arguments, and the uniform data pushed through the owning command buffer.
/// </summary>
///
/// <param name="commandBuffer">The owning command buffer.</param>
/// <param name="targets">The color targets, optional resolve textures, and depth target.</param>
/// <param name="depthBufferFormat">The requested depth buffer format.</param>
/// <param name="sampleCount">The requested sample count.</param>
/// <param name="targetSize">The pixel size of the render targets.</param>
public sealed class StubRenderPass : RenderPass
{
	/// <summary>The owning command buffer, so draws can snapshot its uniforms.</summary>
	private readonly StubCommandBuffer _commandBuffer;

	/// <summary>The bound graphics pipeline, if any.</summary>
	private GraphicsPipeline? _pipeline;

	/// <summary>The bound vertex buffer view per slot.</summary>
	private ImmutableDictionary<uint, GpuVertexBuffer> _vertexBuffers = ImmutableDictionary<uint, GpuVertexBuffer>.Empty;

	/// <summary>The bound index buffer, if any.</summary>
	private GpuIndexBuffer? _indexBuffer;

	/// <summary>The textures and sampler bound to vertex sampler slots.</summary>
	private ImmutableDictionary<uint, StubSamplerBinding> _vertexSamplers = ImmutableDictionary<uint, StubSamplerBinding>.Empty;

	/// <summary>The textures and sampler bound to fragment sampler slots.</summary>
	private ImmutableDictionary<uint, StubSamplerBinding> _fragmentSamplers = ImmutableDictionary<uint, StubSamplerBinding>.Empty;

	/// <summary>The buffers bound to vertex storage buffer slots.</summary>
	private ImmutableDictionary<uint, GpuStorageBuffer> _vertexStorageBuffers = ImmutableDictionary<uint, GpuStorageBuffer>.Empty;

	/// <summary>The buffers bound to fragment storage buffer slots.</summary>
	private ImmutableDictionary<uint, GpuStorageBuffer> _fragmentStorageBuffers = ImmutableDictionary<uint, GpuStorageBuffer>.Empty;

	/// <summary>The scissor rectangle in effect, if set.</summary>
	private Rectangle? _scissor;

	/// <summary>The bound stencil reference.</summary>
	private byte _stencilReference;

	/// <summary>Every draw issued, in submission order.</summary>
	private readonly List<StubDraw> _draws = new List<StubDraw>();

	/// <summary>The color targets, in slot order.</summary>
	public IReadOnlyList<Texture> ColorTargets { get; }

	/// <summary>The color target settings, parallel to <see cref="ColorTargets"/>.</summary>
	public IReadOnlyList<ColorTargetSettings> ColorTargetSettings { get; }

	/// <summary>The resolve textures, parallel to the color targets; null where none was given.</summary>
	public IReadOnlyList<Texture> ResolveTextures { get; }

	/// <summary>The depth buffer, or null when none was requested.</summary>
	public Texture? DepthBuffer { get; }

	/// <summary>The depth buffer settings.</summary>
	public DepthBufferSettings DepthBufferSettings { get; }

	/// <summary>The recorded draws, in order.</summary>
	public IReadOnlyList<StubDraw> Draws => _draws;

	/// <summary>
	/// Gets a value indicating whether <see cref="RenderPass.End"/> has been called.
	/// </summary>
	public bool IsEnded { get; private set; }

	internal StubRenderPass(StubCommandBuffer commandBuffer, in RenderPassTargets targets, DepthBufferFormat depthBufferFormat, SampleCount sampleCount, ShortSize targetSize)
		: base(commandBuffer, depthBufferFormat, sampleCount, targetSize)
	{
		_commandBuffer = commandBuffer;
		// Targets are copied, so the recorded pass does not change if the caller reuses its span
		// or arrays afterwards.
		ColorTargets = targets.ColorTargets.ToArray();
		ColorTargetSettings = targets.ColorTargetSettings.ToArray();

		// With no resolve textures given, an all-null array of the color target count keeps the
		// list parallel to ColorTargets.
		ResolveTextures = targets.ResolveTextures.IsEmpty
			? new Texture[ColorTargets.Count]
			: targets.ResolveTextures.ToArray();

		DepthBuffer = targets.DepthBuffer;
		DepthBufferSettings = targets.DepthBufferSettings;
	}

	/// <inheritdoc />
	internal override void BindGraphicsPipelineCore(GraphicsPipeline graphicsPipeline) => _pipeline = graphicsPipeline;

	/// <inheritdoc />
	internal override void BindVertexBufferCore(uint slot, GpuVertexBuffer buffer) =>
		_vertexBuffers = _vertexBuffers.SetItem(slot, buffer);

	/// <inheritdoc />
	internal override void BindIndexBufferCore(GpuIndexBuffer buffer) => _indexBuffer = buffer;

	/// <inheritdoc />
	internal override void BindVertexSamplersCore(uint slot, ReadOnlySpan<Texture> textures, Sampler sampler) =>
		_vertexSamplers = StubBindings.BindSamplers(_vertexSamplers, slot, textures, sampler);

	/// <inheritdoc />
	internal override void BindFragmentSamplersCore(uint slot, ReadOnlySpan<Texture> textures, Sampler sampler) =>
		_fragmentSamplers = StubBindings.BindSamplers(_fragmentSamplers, slot, textures, sampler);

	/// <inheritdoc />
	internal override void BindVertexStorageBuffersCore(uint slot, ReadOnlySpan<GpuStorageBuffer> buffers) =>
		_vertexStorageBuffers = StubBindings.Bind(_vertexStorageBuffers, slot, buffers);

	/// <inheritdoc />
	internal override void BindFragmentStorageBuffersCore(uint slot, ReadOnlySpan<GpuStorageBuffer> buffers) =>
		_fragmentStorageBuffers = StubBindings.Bind(_fragmentStorageBuffers, slot, buffers);

	/// <inheritdoc />
	internal override void SetStencilReferenceCore(byte reference) => _stencilReference = reference;

	/// <inheritdoc />
	internal override void SetScissorCore(Rectangle scissor) => _scissor = scissor;

	/// <inheritdoc />
	internal override void DrawPrimitivesCore(uint vertexCount, uint instanceCount) =>
		_draws.Add(CreateDraw(isIndexed: false, vertexCount, indexCount: 0, firstIndex: 0, instanceCount));

	/// <inheritdoc />
	internal override void DrawIndexedPrimitivesCore(uint indexCount, uint instanceCount, uint firstIndex) =>
		_draws.Add(CreateDraw(isIndexed: true, vertexCount: 0, indexCount, firstIndex, instanceCount));

	/// <inheritdoc />
	internal override void EndCore() => IsEnded = true;

	/// <summary>
	/// Each draw captures the current immutable bindings and uniform snapshots by reference; later
	/// binds swap the fields and leave earlier draws unchanged.
	/// </summary>
	private StubDraw CreateDraw(bool isIndexed, uint vertexCount, uint indexCount, uint firstIndex, uint instanceCount) =>
		new StubDraw
		{
			Pipeline = _pipeline,
			VertexBuffers = _vertexBuffers,
			IndexBuffer = isIndexed ? _indexBuffer : null,
			IsIndexed = isIndexed,
			VertexCount = vertexCount,
			IndexCount = indexCount,
			FirstIndex = firstIndex,
			InstanceCount = instanceCount,
			VertexSamplers = _vertexSamplers,
			FragmentSamplers = _fragmentSamplers,
			VertexStorageBuffers = _vertexStorageBuffers,
			FragmentStorageBuffers = _fragmentStorageBuffers,
			Scissor = _scissor,
			StencilReference = _stencilReference,
			VertexUniforms = _commandBuffer.VertexUniforms,
			FragmentUniforms = _commandBuffer.FragmentUniforms
		};
}
