// Stand-in for the SDL3 binding XdlSharp: the SDL_gpu handles, structs and calls Lormezo uses. Each
// call hands on to SDL3 (ppy.SDL3-CS); each struct mirrors SDL3-CS's field for field, and the create
// infos that Lormezo hands on unread hold SDL3-CS's own.
using N = SDL;

namespace XdlSharp;

/// <summary>
/// Gives Lormezo SDL3's GPU API under XdlSharp names by handing each call on to SDL3-CS. Handles
/// are empty structs seen only through Pointer&lt;T&gt;, and As reinterprets them as SDL3-CS's
/// types on the way in. Struct arguments are taken by value and passed on by address. Spans are
/// pinned with fixed and passed as a pointer and a uint count.
/// </summary>
public struct SDL_GPUDevice;

public struct SDL_GPUCommandBuffer;

public struct SDL_GPURenderPass;

public struct SDL_GPUComputePass;

public struct SDL_GPUCopyPass;

public struct SDL_GPUTexture;

public struct SDL_GPUBuffer;

public struct SDL_GPUSampler;

public struct SDL_GPUTransferBuffer;

public struct SDL_GPUShader;

public struct SDL_GPUGraphicsPipeline;

public struct SDL_GPUComputePipeline;

public struct SDL_GPUFence;

public struct SDL_GPUShaderCreateInfo
{
    public N.SDL_GPUShaderCreateInfo Sdl;
}

public struct SDL_GPUGraphicsPipelineCreateInfo
{
    public N.SDL_GPUGraphicsPipelineCreateInfo Sdl;
}

public struct SDL_GPUComputePipelineCreateInfo
{
    public N.SDL_GPUComputePipelineCreateInfo Sdl;
}

[Flags]
public enum SDL_GPUBufferUsageFlags : uint
{
    SDL_GPU_BUFFERUSAGE_VERTEX = 1u << 0,
    SDL_GPU_BUFFERUSAGE_INDEX = 1u << 1,
    SDL_GPU_BUFFERUSAGE_INDIRECT = 1u << 2,
    SDL_GPU_BUFFERUSAGE_GRAPHICS_STORAGE_READ = 1u << 3,
    SDL_GPU_BUFFERUSAGE_COMPUTE_STORAGE_READ = 1u << 4,
    SDL_GPU_BUFFERUSAGE_COMPUTE_STORAGE_WRITE = 1u << 5,
}

[Flags]
public enum SDL_GPUShaderFormat : uint
{
    /// <summary>
    /// Names only three formats, unlike SDL3, whose SDL_GPUShaderFormat also names DXBC, METALLIB
    /// and PRIVATE; the cast in SDL_CreateGPUDevice and SDL_GetGPUShaderFormats still carries any
    /// other bits through.
    /// </summary>
    SDL_GPU_SHADERFORMAT_SPIRV = 1u << 1,
    SDL_GPU_SHADERFORMAT_DXIL = 1u << 3,
    SDL_GPU_SHADERFORMAT_MSL = 1u << 4,
}

public enum SDL_GPUTextureFormat
{
    /// <summary>
    /// Names only three texture formats, unlike SDL3's SDL_GPUTextureFormat, which lists many more;
    /// other numbers still pass through the casts.
    /// </summary>
    SDL_GPU_TEXTUREFORMAT_R8G8B8A8_UNORM = 4,
    SDL_GPU_TEXTUREFORMAT_R8G8B8A8_UNORM_SRGB = 52,
    SDL_GPU_TEXTUREFORMAT_B8G8R8A8_UNORM_SRGB = 53,
}

public enum SDL_GPUTransferBufferUsage
{
    SDL_GPU_TRANSFERBUFFERUSAGE_UPLOAD,
    SDL_GPU_TRANSFERBUFFERUSAGE_DOWNLOAD,
}

public enum SDL_GPULoadOp
{
    SDL_GPU_LOADOP_LOAD,
    SDL_GPU_LOADOP_CLEAR,
    SDL_GPU_LOADOP_DONT_CARE,
}

public enum SDL_GPUStoreOp
{
    SDL_GPU_STOREOP_STORE,
    SDL_GPU_STOREOP_DONT_CARE,
    SDL_GPU_STOREOP_RESOLVE,
}

/// <summary>
/// Names no values, unlike SDL3, which names each texture type, such as SDL_GPU_TEXTURETYPE_2D; a
/// cast number still reaches SDL3 unchanged, so callers must supply raw values. The empty enums
/// below work the same way.
/// </summary>
public enum SDL_GPUTextureType { }

/// <summary>
/// Names no flags, unlike SDL3, which names usages such as SDL_GPU_TEXTUREUSAGE_SAMPLER and
/// SDL_GPU_TEXTUREUSAGE_COLOR_TARGET.
/// </summary>
[Flags]
public enum SDL_GPUTextureUsageFlags : uint { }

public enum SDL_GPUSampleCount { }

public enum SDL_GPUFilter { }

public enum SDL_GPUSamplerMipmapMode { }

public enum SDL_GPUSamplerAddressMode { }

public enum SDL_GPUCompareOp { }

public enum SDL_GPUIndexElementSize { }

public enum SDL_FlipMode { }

/// <summary>
/// An enum here, unlike SDL3, where SDL_PropertiesID is a plain Uint32 typedef; the casts carry the
/// number through either way.
/// </summary>
public enum SDL_PropertiesID : uint { }

public struct SDL_FColor
{
    public float r, g, b, a;
}

public struct SDL_Rect
{
    public int x, y, w, h;
}

public struct SDL_GPUTextureCreateInfo
{
    public SDL_GPUTextureType type;
    public SDL_GPUTextureFormat format;
    public SDL_GPUTextureUsageFlags usage;
    public uint width, height, layer_count_or_depth, num_levels;
    public SDL_GPUSampleCount sample_count;
    public SDL_PropertiesID props;
}

public struct SDL_GPUBufferCreateInfo
{
    public SDL_GPUBufferUsageFlags usage;
    public uint size;
    public SDL_PropertiesID props;
}

public struct SDL_GPUTransferBufferCreateInfo
{
    public SDL_GPUTransferBufferUsage usage;
    public uint size;
    public SDL_PropertiesID props;
}

public struct SDL_GPUSamplerCreateInfo
{
    public SDL_GPUFilter min_filter, mag_filter;
    public SDL_GPUSamplerMipmapMode mipmap_mode;
    public SDL_GPUSamplerAddressMode address_mode_u, address_mode_v, address_mode_w;
    public float mip_lod_bias, max_anisotropy;
    public SDL_GPUCompareOp compare_op;
    public float min_lod, max_lod;
    public bool enable_anisotropy, enable_compare;
    public byte padding1, padding2;
    public SDL_PropertiesID props;
}

public struct SDL_GPUColorTargetInfo
{
    public Pointer<SDL_GPUTexture> texture;
    public uint mip_level, layer_or_depth_plane;
    public SDL_FColor clear_color;
    public SDL_GPULoadOp load_op;
    public SDL_GPUStoreOp store_op;
    public Pointer<SDL_GPUTexture> resolve_texture;
    public uint resolve_mip_level, resolve_layer;
    public bool cycle, cycle_resolve_texture;
    public byte padding1, padding2;
}

public struct SDL_GPUDepthStencilTargetInfo
{
    public Pointer<SDL_GPUTexture> texture;
    public float clear_depth;
    public SDL_GPULoadOp load_op;
    public SDL_GPUStoreOp store_op;
    public SDL_GPULoadOp stencil_load_op;
    public SDL_GPUStoreOp stencil_store_op;
    public bool cycle;
    public byte clear_stencil, mip_level, layer;
}

public struct SDL_GPUStorageTextureReadWriteBinding
{
    public Pointer<SDL_GPUTexture> texture;
    public uint mip_level, layer;
    public bool cycle;
    public byte padding1, padding2, padding3;
}

public struct SDL_GPUStorageBufferReadWriteBinding
{
    public Pointer<SDL_GPUBuffer> buffer;
    public bool cycle;
    public byte padding1, padding2, padding3;
}

public struct SDL_GPUTextureSamplerBinding
{
    public Pointer<SDL_GPUTexture> texture;
    public Pointer<SDL_GPUSampler> sampler;
}

public struct SDL_GPUBufferBinding
{
    public Pointer<SDL_GPUBuffer> buffer;
    public uint offset;
}

public struct SDL_GPUTransferBufferLocation
{
    public Pointer<SDL_GPUTransferBuffer> transfer_buffer;
    public uint offset;
}

public struct SDL_GPUBufferRegion
{
    public Pointer<SDL_GPUBuffer> buffer;
    public uint offset, size;
}

public struct SDL_GPUTextureTransferInfo
{
    public Pointer<SDL_GPUTransferBuffer> transfer_buffer;
    public uint offset, pixels_per_row, rows_per_layer;
}

public struct SDL_GPUTextureRegion
{
    public Pointer<SDL_GPUTexture> texture;
    public uint mip_level, layer, x, y, z, w, h, d;
}

public struct SDL_GPUBlitRegion
{
    public Pointer<SDL_GPUTexture> texture;
    public uint mip_level, layer_or_depth_plane, x, y, w, h;
}

public struct SDL_GPUBlitInfo
{
    public SDL_GPUBlitRegion source, destination;
    public SDL_GPULoadOp load_op;
    public SDL_FColor clear_color;
    public SDL_FlipMode flip_mode;
    public SDL_GPUFilter filter;
    public bool cycle;
    public byte padding1, padding2, padding3;
}

public static unsafe partial class Xdl
{
    public static Pointer<SDL_GPUDevice> SDL_CreateGPUDevice(SDL_GPUShaderFormat format_flags, bool debug_mode, string? name) =>
        (SDL_GPUDevice*)N.SDL3.SDL_CreateGPUDevice((N.SDL_GPUShaderFormat)format_flags, debug_mode, name);

    public static void SDL_DestroyGPUDevice(Pointer<SDL_GPUDevice> device) => N.SDL3.SDL_DestroyGPUDevice(device.As<N.SDL_GPUDevice>());

    public static string? SDL_GetGPUDeviceDriver(Pointer<SDL_GPUDevice> device) => N.SDL3.SDL_GetGPUDeviceDriver(device.As<N.SDL_GPUDevice>());

    public static SDL_PropertiesID SDL_GetGPUDeviceProperties(Pointer<SDL_GPUDevice> device) =>
        (SDL_PropertiesID)N.SDL3.SDL_GetGPUDeviceProperties(device.As<N.SDL_GPUDevice>());

    public static ReadOnlySpan<byte> SDL_PROP_GPU_DEVICE_NAME_STRING => N.SDL3.SDL_PROP_GPU_DEVICE_NAME_STRING;

    public static ReadOnlySpan<byte> SDL_PROP_GPU_DEVICE_DRIVER_VERSION_STRING => N.SDL3.SDL_PROP_GPU_DEVICE_DRIVER_VERSION_STRING;

    public static string? SDL_GetStringProperty(SDL_PropertiesID props, ReadOnlySpan<byte> name, string? default_value) =>
        N.SDL3.SDL_GetStringProperty((N.SDL_PropertiesID)props, name, default_value);

    public static SDL_GPUShaderFormat SDL_GetGPUShaderFormats(Pointer<SDL_GPUDevice> device) =>
        (SDL_GPUShaderFormat)N.SDL3.SDL_GetGPUShaderFormats(device.As<N.SDL_GPUDevice>());

    public static bool SDL_GPUTextureSupportsFormat(Pointer<SDL_GPUDevice> device, SDL_GPUTextureFormat format, SDL_GPUTextureType type, SDL_GPUTextureUsageFlags usage) =>
        N.SDL3.SDL_GPUTextureSupportsFormat(device.As<N.SDL_GPUDevice>(), (N.SDL_GPUTextureFormat)format, (N.SDL_GPUTextureType)type, (N.SDL_GPUTextureUsageFlags)usage);

    public static bool SDL_GPUTextureSupportsSampleCount(Pointer<SDL_GPUDevice> device, SDL_GPUTextureFormat format, SDL_GPUSampleCount sample_count) =>
        N.SDL3.SDL_GPUTextureSupportsSampleCount(device.As<N.SDL_GPUDevice>(), (N.SDL_GPUTextureFormat)format, (N.SDL_GPUSampleCount)sample_count);

    public static Pointer<SDL_GPUTexture> SDL_CreateGPUTexture(Pointer<SDL_GPUDevice> device, SDL_GPUTextureCreateInfo createinfo) =>
        (SDL_GPUTexture*)N.SDL3.SDL_CreateGPUTexture(device.As<N.SDL_GPUDevice>(), (N.SDL_GPUTextureCreateInfo*)&createinfo);

    public static Pointer<SDL_GPUBuffer> SDL_CreateGPUBuffer(Pointer<SDL_GPUDevice> device, SDL_GPUBufferCreateInfo createinfo) =>
        (SDL_GPUBuffer*)N.SDL3.SDL_CreateGPUBuffer(device.As<N.SDL_GPUDevice>(), (N.SDL_GPUBufferCreateInfo*)&createinfo);

    public static Pointer<SDL_GPUTransferBuffer> SDL_CreateGPUTransferBuffer(Pointer<SDL_GPUDevice> device, SDL_GPUTransferBufferCreateInfo createinfo) =>
        (SDL_GPUTransferBuffer*)N.SDL3.SDL_CreateGPUTransferBuffer(device.As<N.SDL_GPUDevice>(), (N.SDL_GPUTransferBufferCreateInfo*)&createinfo);

    public static Pointer<SDL_GPUSampler> SDL_CreateGPUSampler(Pointer<SDL_GPUDevice> device, SDL_GPUSamplerCreateInfo createinfo) =>
        (SDL_GPUSampler*)N.SDL3.SDL_CreateGPUSampler(device.As<N.SDL_GPUDevice>(), (N.SDL_GPUSamplerCreateInfo*)&createinfo);

    public static Pointer<SDL_GPUShader> SDL_CreateGPUShader(Pointer<SDL_GPUDevice> device, SDL_GPUShaderCreateInfo createinfo) =>
        (SDL_GPUShader*)N.SDL3.SDL_CreateGPUShader(device.As<N.SDL_GPUDevice>(), &createinfo.Sdl);

    public static Pointer<SDL_GPUGraphicsPipeline> SDL_CreateGPUGraphicsPipeline(Pointer<SDL_GPUDevice> device, SDL_GPUGraphicsPipelineCreateInfo createinfo) =>
        (SDL_GPUGraphicsPipeline*)N.SDL3.SDL_CreateGPUGraphicsPipeline(device.As<N.SDL_GPUDevice>(), &createinfo.Sdl);

    public static Pointer<SDL_GPUComputePipeline> SDL_CreateGPUComputePipeline(Pointer<SDL_GPUDevice> device, SDL_GPUComputePipelineCreateInfo createinfo) =>
        (SDL_GPUComputePipeline*)N.SDL3.SDL_CreateGPUComputePipeline(device.As<N.SDL_GPUDevice>(), &createinfo.Sdl);

    public static void SDL_ReleaseGPUTexture(Pointer<SDL_GPUDevice> device, Pointer<SDL_GPUTexture> texture) =>
        N.SDL3.SDL_ReleaseGPUTexture(device.As<N.SDL_GPUDevice>(), texture.As<N.SDL_GPUTexture>());

    public static void SDL_ReleaseGPUBuffer(Pointer<SDL_GPUDevice> device, Pointer<SDL_GPUBuffer> buffer) =>
        N.SDL3.SDL_ReleaseGPUBuffer(device.As<N.SDL_GPUDevice>(), buffer.As<N.SDL_GPUBuffer>());

    public static void SDL_ReleaseGPUTransferBuffer(Pointer<SDL_GPUDevice> device, Pointer<SDL_GPUTransferBuffer> transfer_buffer) =>
        N.SDL3.SDL_ReleaseGPUTransferBuffer(device.As<N.SDL_GPUDevice>(), transfer_buffer.As<N.SDL_GPUTransferBuffer>());

    public static void SDL_ReleaseGPUSampler(Pointer<SDL_GPUDevice> device, Pointer<SDL_GPUSampler> sampler) =>
        N.SDL3.SDL_ReleaseGPUSampler(device.As<N.SDL_GPUDevice>(), sampler.As<N.SDL_GPUSampler>());

    public static void SDL_ReleaseGPUShader(Pointer<SDL_GPUDevice> device, Pointer<SDL_GPUShader> shader) =>
        N.SDL3.SDL_ReleaseGPUShader(device.As<N.SDL_GPUDevice>(), shader.As<N.SDL_GPUShader>());

    public static void SDL_ReleaseGPUGraphicsPipeline(Pointer<SDL_GPUDevice> device, Pointer<SDL_GPUGraphicsPipeline> graphics_pipeline) =>
        N.SDL3.SDL_ReleaseGPUGraphicsPipeline(device.As<N.SDL_GPUDevice>(), graphics_pipeline.As<N.SDL_GPUGraphicsPipeline>());

    public static void SDL_ReleaseGPUComputePipeline(Pointer<SDL_GPUDevice> device, Pointer<SDL_GPUComputePipeline> compute_pipeline) =>
        N.SDL3.SDL_ReleaseGPUComputePipeline(device.As<N.SDL_GPUDevice>(), compute_pipeline.As<N.SDL_GPUComputePipeline>());

    public static void SDL_ReleaseGPUFence(Pointer<SDL_GPUDevice> device, Pointer<SDL_GPUFence> fence) =>
        N.SDL3.SDL_ReleaseGPUFence(device.As<N.SDL_GPUDevice>(), fence.As<N.SDL_GPUFence>());

    public static bool SDL_QueryGPUFence(Pointer<SDL_GPUDevice> device, Pointer<SDL_GPUFence> fence) =>
        N.SDL3.SDL_QueryGPUFence(device.As<N.SDL_GPUDevice>(), fence.As<N.SDL_GPUFence>());

    public static bool SDL_WaitForGPUFences(Pointer<SDL_GPUDevice> device, bool wait_all, ReadOnlySpan<Pointer<SDL_GPUFence>> fences)
    {
        fixed (Pointer<SDL_GPUFence>* pointers = fences)
        {
            return N.SDL3.SDL_WaitForGPUFences(device.As<N.SDL_GPUDevice>(), wait_all, (N.SDL_GPUFence**)pointers, (uint)fences.Length);
        }
    }

    public static nint SDL_MapGPUTransferBuffer(Pointer<SDL_GPUDevice> device, Pointer<SDL_GPUTransferBuffer> transfer_buffer, bool cycle) =>
        N.SDL3.SDL_MapGPUTransferBuffer(device.As<N.SDL_GPUDevice>(), transfer_buffer.As<N.SDL_GPUTransferBuffer>(), cycle);

    public static void SDL_UnmapGPUTransferBuffer(Pointer<SDL_GPUDevice> device, Pointer<SDL_GPUTransferBuffer> transfer_buffer) =>
        N.SDL3.SDL_UnmapGPUTransferBuffer(device.As<N.SDL_GPUDevice>(), transfer_buffer.As<N.SDL_GPUTransferBuffer>());

    public static Pointer<SDL_GPUCommandBuffer> SDL_AcquireGPUCommandBuffer(Pointer<SDL_GPUDevice> device) =>
        (SDL_GPUCommandBuffer*)N.SDL3.SDL_AcquireGPUCommandBuffer(device.As<N.SDL_GPUDevice>());

    public static void SDL_PushGPUVertexUniformData(Pointer<SDL_GPUCommandBuffer> command_buffer, uint slot_index, ReadOnlySpan<byte> data)
    {
        fixed (byte* bytes = data)
        {
            N.SDL3.SDL_PushGPUVertexUniformData(command_buffer.As<N.SDL_GPUCommandBuffer>(), slot_index, (nint)bytes, (uint)data.Length);
        }
    }

    public static void SDL_PushGPUFragmentUniformData(Pointer<SDL_GPUCommandBuffer> command_buffer, uint slot_index, ReadOnlySpan<byte> data)
    {
        fixed (byte* bytes = data)
        {
            N.SDL3.SDL_PushGPUFragmentUniformData(command_buffer.As<N.SDL_GPUCommandBuffer>(), slot_index, (nint)bytes, (uint)data.Length);
        }
    }

    public static void SDL_PushGPUComputeUniformData(Pointer<SDL_GPUCommandBuffer> command_buffer, uint slot_index, ReadOnlySpan<byte> data)
    {
        fixed (byte* bytes = data)
        {
            N.SDL3.SDL_PushGPUComputeUniformData(command_buffer.As<N.SDL_GPUCommandBuffer>(), slot_index, (nint)bytes, (uint)data.Length);
        }
    }

    /// <param name="depth_stencil_target_info">The depth target, or <see langword="null"/> for none.</param>
    public static Pointer<SDL_GPURenderPass> SDL_BeginGPURenderPass(Pointer<SDL_GPUCommandBuffer> command_buffer, ReadOnlySpan<SDL_GPUColorTargetInfo> color_target_infos, SDL_GPUDepthStencilTargetInfo? depth_stencil_target_info)
    {
        var depth = depth_stencil_target_info.GetValueOrDefault();

        fixed (SDL_GPUColorTargetInfo* colors = color_target_infos)
        {
            return (SDL_GPURenderPass*)N.SDL3.SDL_BeginGPURenderPass(
                command_buffer.As<N.SDL_GPUCommandBuffer>(),
                (N.SDL_GPUColorTargetInfo*)colors,
                (uint)color_target_infos.Length,
                depth_stencil_target_info.HasValue ? (N.SDL_GPUDepthStencilTargetInfo*)&depth : null);
        }
    }

    public static Pointer<SDL_GPUComputePass> SDL_BeginGPUComputePass(Pointer<SDL_GPUCommandBuffer> command_buffer, ReadOnlySpan<SDL_GPUStorageTextureReadWriteBinding> storage_texture_bindings, ReadOnlySpan<SDL_GPUStorageBufferReadWriteBinding> storage_buffer_bindings)
    {
        fixed (SDL_GPUStorageTextureReadWriteBinding* textures = storage_texture_bindings)
        fixed (SDL_GPUStorageBufferReadWriteBinding* buffers = storage_buffer_bindings)
        {
            return (SDL_GPUComputePass*)N.SDL3.SDL_BeginGPUComputePass(
                command_buffer.As<N.SDL_GPUCommandBuffer>(),
                (N.SDL_GPUStorageTextureReadWriteBinding*)textures,
                (uint)storage_texture_bindings.Length,
                (N.SDL_GPUStorageBufferReadWriteBinding*)buffers,
                (uint)storage_buffer_bindings.Length);
        }
    }

    public static Pointer<SDL_GPUCopyPass> SDL_BeginGPUCopyPass(Pointer<SDL_GPUCommandBuffer> command_buffer) =>
        (SDL_GPUCopyPass*)N.SDL3.SDL_BeginGPUCopyPass(command_buffer.As<N.SDL_GPUCommandBuffer>());

    public static void SDL_BlitGPUTexture(Pointer<SDL_GPUCommandBuffer> command_buffer, SDL_GPUBlitInfo info) =>
        N.SDL3.SDL_BlitGPUTexture(command_buffer.As<N.SDL_GPUCommandBuffer>(), (N.SDL_GPUBlitInfo*)&info);

    public static bool SDL_SubmitGPUCommandBuffer(Pointer<SDL_GPUCommandBuffer> command_buffer) =>
        N.SDL3.SDL_SubmitGPUCommandBuffer(command_buffer.As<N.SDL_GPUCommandBuffer>());

    public static Pointer<SDL_GPUFence> SDL_SubmitGPUCommandBufferAndAcquireFence(Pointer<SDL_GPUCommandBuffer> command_buffer) =>
        (SDL_GPUFence*)N.SDL3.SDL_SubmitGPUCommandBufferAndAcquireFence(command_buffer.As<N.SDL_GPUCommandBuffer>());

    public static bool SDL_CancelGPUCommandBuffer(Pointer<SDL_GPUCommandBuffer> command_buffer) =>
        N.SDL3.SDL_CancelGPUCommandBuffer(command_buffer.As<N.SDL_GPUCommandBuffer>());

    public static void SDL_BindGPUGraphicsPipeline(Pointer<SDL_GPURenderPass> render_pass, Pointer<SDL_GPUGraphicsPipeline> graphics_pipeline) =>
        N.SDL3.SDL_BindGPUGraphicsPipeline(render_pass.As<N.SDL_GPURenderPass>(), graphics_pipeline.As<N.SDL_GPUGraphicsPipeline>());

    /// <summary>
    /// Takes one binding and always passes a count of 1, unlike SDL3's SDL_BindGPUVertexBuffers,
    /// which takes an array of bindings and its length; binding several slots takes one call per
    /// slot here.
    /// </summary>
    public static void SDL_BindGPUVertexBuffers(Pointer<SDL_GPURenderPass> render_pass, uint first_slot, SDL_GPUBufferBinding binding) =>
        N.SDL3.SDL_BindGPUVertexBuffers(render_pass.As<N.SDL_GPURenderPass>(), first_slot, (N.SDL_GPUBufferBinding*)&binding, 1);

    public static void SDL_BindGPUIndexBuffer(Pointer<SDL_GPURenderPass> render_pass, SDL_GPUBufferBinding binding, SDL_GPUIndexElementSize index_element_size) =>
        N.SDL3.SDL_BindGPUIndexBuffer(render_pass.As<N.SDL_GPURenderPass>(), (N.SDL_GPUBufferBinding*)&binding, (N.SDL_GPUIndexElementSize)index_element_size);

    public static void SDL_BindGPUVertexSamplers(Pointer<SDL_GPURenderPass> render_pass, uint first_slot, ReadOnlySpan<SDL_GPUTextureSamplerBinding> texture_sampler_bindings)
    {
        fixed (SDL_GPUTextureSamplerBinding* bindings = texture_sampler_bindings)
        {
            N.SDL3.SDL_BindGPUVertexSamplers(render_pass.As<N.SDL_GPURenderPass>(), first_slot, (N.SDL_GPUTextureSamplerBinding*)bindings, (uint)texture_sampler_bindings.Length);
        }
    }

    public static void SDL_BindGPUFragmentSamplers(Pointer<SDL_GPURenderPass> render_pass, uint first_slot, ReadOnlySpan<SDL_GPUTextureSamplerBinding> texture_sampler_bindings)
    {
        fixed (SDL_GPUTextureSamplerBinding* bindings = texture_sampler_bindings)
        {
            N.SDL3.SDL_BindGPUFragmentSamplers(render_pass.As<N.SDL_GPURenderPass>(), first_slot, (N.SDL_GPUTextureSamplerBinding*)bindings, (uint)texture_sampler_bindings.Length);
        }
    }

    public static void SDL_BindGPUVertexStorageBuffers(Pointer<SDL_GPURenderPass> render_pass, uint first_slot, ReadOnlySpan<Pointer<SDL_GPUBuffer>> storage_buffers)
    {
        fixed (Pointer<SDL_GPUBuffer>* buffers = storage_buffers)
        {
            N.SDL3.SDL_BindGPUVertexStorageBuffers(render_pass.As<N.SDL_GPURenderPass>(), first_slot, (N.SDL_GPUBuffer**)buffers, (uint)storage_buffers.Length);
        }
    }

    public static void SDL_BindGPUFragmentStorageBuffers(Pointer<SDL_GPURenderPass> render_pass, uint first_slot, ReadOnlySpan<Pointer<SDL_GPUBuffer>> storage_buffers)
    {
        fixed (Pointer<SDL_GPUBuffer>* buffers = storage_buffers)
        {
            N.SDL3.SDL_BindGPUFragmentStorageBuffers(render_pass.As<N.SDL_GPURenderPass>(), first_slot, (N.SDL_GPUBuffer**)buffers, (uint)storage_buffers.Length);
        }
    }

    public static void SDL_SetGPUStencilReference(Pointer<SDL_GPURenderPass> render_pass, byte reference) =>
        N.SDL3.SDL_SetGPUStencilReference(render_pass.As<N.SDL_GPURenderPass>(), reference);

    public static void SDL_SetGPUScissor(Pointer<SDL_GPURenderPass> render_pass, SDL_Rect scissor) =>
        N.SDL3.SDL_SetGPUScissor(render_pass.As<N.SDL_GPURenderPass>(), (N.SDL_Rect*)&scissor);

    public static void SDL_DrawGPUPrimitives(Pointer<SDL_GPURenderPass> render_pass, uint num_vertices, uint num_instances, uint first_vertex, uint first_instance) =>
        N.SDL3.SDL_DrawGPUPrimitives(render_pass.As<N.SDL_GPURenderPass>(), num_vertices, num_instances, first_vertex, first_instance);

    public static void SDL_DrawGPUIndexedPrimitives(Pointer<SDL_GPURenderPass> render_pass, uint num_indices, uint num_instances, uint first_index, int vertex_offset, uint first_instance) =>
        N.SDL3.SDL_DrawGPUIndexedPrimitives(render_pass.As<N.SDL_GPURenderPass>(), num_indices, num_instances, first_index, vertex_offset, first_instance);

    public static void SDL_EndGPURenderPass(Pointer<SDL_GPURenderPass> render_pass) => N.SDL3.SDL_EndGPURenderPass(render_pass.As<N.SDL_GPURenderPass>());

    public static void SDL_BindGPUComputePipeline(Pointer<SDL_GPUComputePass> compute_pass, Pointer<SDL_GPUComputePipeline> compute_pipeline) =>
        N.SDL3.SDL_BindGPUComputePipeline(compute_pass.As<N.SDL_GPUComputePass>(), compute_pipeline.As<N.SDL_GPUComputePipeline>());

    public static void SDL_BindGPUComputeSamplers(Pointer<SDL_GPUComputePass> compute_pass, uint first_slot, ReadOnlySpan<SDL_GPUTextureSamplerBinding> texture_sampler_bindings)
    {
        fixed (SDL_GPUTextureSamplerBinding* bindings = texture_sampler_bindings)
        {
            N.SDL3.SDL_BindGPUComputeSamplers(compute_pass.As<N.SDL_GPUComputePass>(), first_slot, (N.SDL_GPUTextureSamplerBinding*)bindings, (uint)texture_sampler_bindings.Length);
        }
    }

    public static void SDL_BindGPUComputeStorageTextures(Pointer<SDL_GPUComputePass> compute_pass, uint first_slot, ReadOnlySpan<Pointer<SDL_GPUTexture>> storage_textures)
    {
        fixed (Pointer<SDL_GPUTexture>* textures = storage_textures)
        {
            N.SDL3.SDL_BindGPUComputeStorageTextures(compute_pass.As<N.SDL_GPUComputePass>(), first_slot, (N.SDL_GPUTexture**)textures, (uint)storage_textures.Length);
        }
    }

    public static void SDL_BindGPUComputeStorageBuffers(Pointer<SDL_GPUComputePass> compute_pass, uint first_slot, ReadOnlySpan<Pointer<SDL_GPUBuffer>> storage_buffers)
    {
        fixed (Pointer<SDL_GPUBuffer>* buffers = storage_buffers)
        {
            N.SDL3.SDL_BindGPUComputeStorageBuffers(compute_pass.As<N.SDL_GPUComputePass>(), first_slot, (N.SDL_GPUBuffer**)buffers, (uint)storage_buffers.Length);
        }
    }

    public static void SDL_DispatchGPUCompute(Pointer<SDL_GPUComputePass> compute_pass, uint groupcount_x, uint groupcount_y, uint groupcount_z) =>
        N.SDL3.SDL_DispatchGPUCompute(compute_pass.As<N.SDL_GPUComputePass>(), groupcount_x, groupcount_y, groupcount_z);

    public static void SDL_DispatchGPUComputeIndirect(Pointer<SDL_GPUComputePass> compute_pass, Pointer<SDL_GPUBuffer> buffer, uint offset) =>
        N.SDL3.SDL_DispatchGPUComputeIndirect(compute_pass.As<N.SDL_GPUComputePass>(), buffer.As<N.SDL_GPUBuffer>(), offset);

    public static void SDL_EndGPUComputePass(Pointer<SDL_GPUComputePass> compute_pass) => N.SDL3.SDL_EndGPUComputePass(compute_pass.As<N.SDL_GPUComputePass>());

    public static void SDL_UploadToGPUBuffer(Pointer<SDL_GPUCopyPass> copy_pass, SDL_GPUTransferBufferLocation source, SDL_GPUBufferRegion destination, bool cycle) =>
        N.SDL3.SDL_UploadToGPUBuffer(copy_pass.As<N.SDL_GPUCopyPass>(), (N.SDL_GPUTransferBufferLocation*)&source, (N.SDL_GPUBufferRegion*)&destination, cycle);

    public static void SDL_UploadToGPUTexture(Pointer<SDL_GPUCopyPass> copy_pass, SDL_GPUTextureTransferInfo source, SDL_GPUTextureRegion destination, bool cycle) =>
        N.SDL3.SDL_UploadToGPUTexture(copy_pass.As<N.SDL_GPUCopyPass>(), (N.SDL_GPUTextureTransferInfo*)&source, (N.SDL_GPUTextureRegion*)&destination, cycle);

    public static void SDL_DownloadFromGPUTexture(Pointer<SDL_GPUCopyPass> copy_pass, SDL_GPUTextureRegion source, SDL_GPUTextureTransferInfo destination) =>
        N.SDL3.SDL_DownloadFromGPUTexture(copy_pass.As<N.SDL_GPUCopyPass>(), (N.SDL_GPUTextureRegion*)&source, (N.SDL_GPUTextureTransferInfo*)&destination);

    public static void SDL_EndGPUCopyPass(Pointer<SDL_GPUCopyPass> copy_pass) => N.SDL3.SDL_EndGPUCopyPass(copy_pass.As<N.SDL_GPUCopyPass>());
}
