/*
 * Wraps one SDL GPU device and forwards the engine's device calls to SDL. Create starts SDL's
 * video, creates the device and reads its name and driver version from SDL's properties. Each Core
 * override passes Device to the matching SDL call. Engine enums are cast straight to SDL's, except
 * texture formats, which go through ToSdl. Made turns a null handle from SDL into an exception
 * carrying SDL's error. DestroyCore destroys the device and then quits the video that Create
 * started, so every successful Create needs one DestroyCore.
 */
using Lormezo.Shaders;
using XdlSharp;

namespace Lormezo.Gpu;

/// <summary>
/// The GPU device over SDL's GPU API, on the driver SDL finds (Vulkan, Direct3D 12 or Metal). SDL's
/// GPU API needs SDL's video: a display, or SDL_VIDEODRIVER=offscreen where there is none.
/// </summary>
internal sealed class SdlGpuDevice : GpuDevice
{
    /// <summary>
    /// The base gets the driver SDL reports, or an empty string where SDL reports none.
    /// </summary>
    private SdlGpuDevice(Pointer<SDL_GPUDevice> device, SDL_PropertiesID properties)
        : base(Xdl.SDL_GetGPUDeviceDriver(device) ?? string.Empty, null)
    {
        Device = device;
        // Where SDL's properties hold no device name, the name falls back to Driver, so DeviceName
        // is never null.
        DeviceName = Xdl.SDL_GetStringProperty(properties, Xdl.SDL_PROP_GPU_DEVICE_NAME_STRING, null) ?? Driver;
        // Stays null where the driver gives no version string.
        DriverVersion = Xdl.SDL_GetStringProperty(properties, Xdl.SDL_PROP_GPU_DEVICE_DRIVER_VERSION_STRING, null);
    }

    internal Pointer<SDL_GPUDevice> Device { get; }

    internal override string DeviceName { get; }

    internal override string? DriverVersion { get; }

    /// <summary>
    /// Starts SDL's video and makes a device that takes SPIR-V, DXIL or MSL shaders.
    /// </summary>
    internal static SdlGpuDevice Create()
    {
        // Video must be running before the GPU device is made, since SDL's GPU API depends on it.
        LormezoFactory.InitVideo();
        // SDL picks a driver that accepts at least one of the three shader formats. A null name
        // lets SDL choose the driver itself.
        var device = Xdl.SDL_CreateGPUDevice(
            SDL_GPUShaderFormat.SDL_GPU_SHADERFORMAT_SPIRV | SDL_GPUShaderFormat.SDL_GPU_SHADERFORMAT_DXIL | SDL_GPUShaderFormat.SDL_GPU_SHADERFORMAT_MSL,
            debug_mode: false,
            name: null);

        if (device.IsNull)
        {
            // SDL's error is read before the next SDL call, so quitting the subsystem cannot
            // replace the message.
            var error = SdlError.GetError();
            // No device exists for DestroyCore to destroy, so the video started above is quit here
            // instead.
            Xdl.SDL_QuitSubSystem(SDL_InitFlags.SDL_INIT_VIDEO);
            throw new LormezoInitializationException(
                $"SDL could not create a GPU device ({error}); without a GPU, install a software Vulkan driver such as Mesa's lavapipe.");
        }

        return new SdlGpuDevice(device, Xdl.SDL_GetGPUDeviceProperties(device));
    }

    /// <summary>
    /// Only three formats map. Any other value throws ArgumentOutOfRangeException, so the
    /// format-support checks below throw for it rather than return false.
    /// </summary>
    internal static SDL_GPUTextureFormat ToSdl(TextureFormat format) => format switch
    {
        TextureFormat.R8G8B8A8Unorm => SDL_GPUTextureFormat.SDL_GPU_TEXTUREFORMAT_R8G8B8A8_UNORM,
        TextureFormat.R8G8B8A8UnormSrgb => SDL_GPUTextureFormat.SDL_GPU_TEXTUREFORMAT_R8G8B8A8_UNORM_SRGB,
        TextureFormat.B8G8R8A8UnormSrgb => SDL_GPUTextureFormat.SDL_GPU_TEXTUREFORMAT_B8G8R8A8_UNORM_SRGB,
        _ => throw new ArgumentOutOfRangeException(nameof(format), format, null),
    };

    /// <summary>
    /// Returns <paramref name="pointer"/>, or throws with SDL's error where SDL could not make the
    /// <paramref name="what"/>.
    /// </summary>
    internal static Pointer<T> Made<T>(Pointer<T> pointer, string what) where T : unmanaged =>
        pointer.IsNull ? throw new LormezoException($"SDL could not make the {what}: {SdlError.GetError()}") : pointer;

    /// <summary>
    /// Makes one binding per texture, in span order, and every binding shares the same sampler. An
    /// empty span gives an empty array.
    /// </summary>
    internal static SDL_GPUTextureSamplerBinding[] SamplerBindings(ReadOnlySpan<Texture> textures, Sampler sampler)
    {
        var bindings = new SDL_GPUTextureSamplerBinding[textures.Length];

        for (var i = 0; i < textures.Length; i++)
        {
            bindings[i] = new() { texture = textures[i].SdlGpuTexture, sampler = sampler.Pointer };
        }

        return bindings;
    }

    /// <summary>
    /// Gets the SDL pointer <paramref name="pointer"/> gives for each of <paramref name="resources"/>.
    /// </summary>
    internal static Pointer<T>[] Pointers<TResource, T>(ReadOnlySpan<TResource> resources, Func<TResource, Pointer<T>> pointer) where T : unmanaged
    {
        // Keeps the order of the resources, so index i of the result belongs to resource i.
        var pointers = new Pointer<T>[resources.Length];

        for (var i = 0; i < resources.Length; i++)
        {
            pointers[i] = pointer(resources[i]);
        }

        return pointers;
    }

    /// <summary>
    /// The cast keeps SDL's flag bits as they are, so ShaderFormats must use SDL's bit values.
    /// </summary>
    internal override ShaderFormats GetSupportedShaderFormatsCore() => new((uint)Xdl.SDL_GetGPUShaderFormats(Device));

    /// <summary>
    /// The texture type and usage are cast directly, so their enums must match SDL's numbers. An
    /// unmapped format throws in ToSdl before SDL is asked.
    /// </summary>
    internal override bool IsTextureFormatSupportedCore(TextureFormat format, TextureType type, TextureUsage usage) =>
        Xdl.SDL_GPUTextureSupportsFormat(Device, ToSdl(format), (SDL_GPUTextureType)type, (SDL_GPUTextureUsageFlags)usage);

    internal override bool IsSampleCountSupportedCore(TextureFormat format, SampleCount sampleCount) =>
        Xdl.SDL_GPUTextureSupportsSampleCount(Device, ToSdl(format), (SDL_GPUSampleCount)sampleCount);

    /// <summary>
    /// A failed acquire throws through Made, so SdlCommandBuffer never receives a null handle.
    /// </summary>
    internal override CommandBuffer AcquireCommandBufferCore() =>
        new SdlCommandBuffer(Made(Xdl.SDL_AcquireGPUCommandBuffer(Device), "command buffer"));

    /// <summary>
    /// Filters, mipmap mode and address modes are cast unchanged. Only the compare operation is
    /// shifted: CompareOperation 0 is sent as SDL value 1, and 2 as 3.
    /// </summary>
    internal override Pointer<SDL_GPUSampler> CreateSamplerCore(SamplerConfig config) =>
        Made(Xdl.SDL_CreateGPUSampler(Device, new SDL_GPUSamplerCreateInfo
        {
            min_filter = (SDL_GPUFilter)config.MinFilter,
            mag_filter = (SDL_GPUFilter)config.MagFilter,
            mipmap_mode = (SDL_GPUSamplerMipmapMode)config.MipmapMode,
            address_mode_u = (SDL_GPUSamplerAddressMode)config.AddressModeU,
            address_mode_v = (SDL_GPUSamplerAddressMode)config.AddressModeV,
            address_mode_w = (SDL_GPUSamplerAddressMode)config.AddressModeW,
            mip_lod_bias = config.MipLodBias,
            max_anisotropy = config.MaxAnisotropy,
            // SDL counts its comparisons from 1, after an invalid one.
            compare_op = (SDL_GPUCompareOp)(config.CompareOperation + 1),
            min_lod = config.MinLod,
            max_lod = config.MaxLod,
            enable_anisotropy = config.AnisotropyEnabled,
            enable_compare = config.CompareEnabled,
        }), "sampler");

    /// <summary>
    /// Every texture gets exactly one mip level. For a 3D type, SDL reads layerCount as the depth.
    /// </summary>
    internal override Pointer<SDL_GPUTexture> CreateTextureCore(TextureType type, ShortSize size, uint layerCount, TextureFormat format, TextureUsage usage, SampleCount sampleCount) =>
        Made(Xdl.SDL_CreateGPUTexture(Device, new SDL_GPUTextureCreateInfo
        {
            type = (SDL_GPUTextureType)type,
            format = ToSdl(format),
            usage = (SDL_GPUTextureUsageFlags)usage,
            width = size.Width,
            height = size.Height,
            layer_count_or_depth = layerCount,
            num_levels = 1,
            sample_count = (SDL_GPUSampleCount)sampleCount,
        }), "texture");

    /// <summary>
    /// SDL's buffers take no stride: the shaders that read them give it.
    /// </summary>
    internal override Pointer<SDL_GPUBuffer> CreateBufferCore(SDL_GPUBufferUsageFlags usage, uint sizeInBytes, uint stride) =>
        Made(Xdl.SDL_CreateGPUBuffer(Device, new SDL_GPUBufferCreateInfo { usage = usage, size = sizeInBytes }), "buffer");

    /// <summary>
    /// Upload is the only usage this override asks for. Other usages go through
    /// CreateTransferBuffer directly.
    /// </summary>
    internal override Pointer<SDL_GPUTransferBuffer> CreateUploadTransferBufferCore(uint sizeInBytes) =>
        CreateTransferBuffer(SDL_GPUTransferBufferUsage.SDL_GPU_TRANSFERBUFFERUSAGE_UPLOAD, sizeInBytes);

    /// <summary>
    /// Throws through Made if SDL returns a null transfer buffer.
    /// </summary>
    internal Pointer<SDL_GPUTransferBuffer> CreateTransferBuffer(SDL_GPUTransferBufferUsage usage, uint sizeInBytes) =>
        Made(Xdl.SDL_CreateGPUTransferBuffer(Device, new SDL_GPUTransferBufferCreateInfo { usage = usage, size = sizeInBytes }), "transfer buffer");

    /// <summary>
    /// SDL reads storage buffers the same way whether their elements are structured or not, so the
    /// structured counts are not handed on.
    /// </summary>
    internal override Pointer<SDL_GPUShader> CreateShaderCore(in SDL_GPUShaderCreateInfo createInfo, byte structuredStorageBuffers) =>
        Made(Xdl.SDL_CreateGPUShader(Device, createInfo), "shader");

    internal override Pointer<SDL_GPUGraphicsPipeline> CreateGraphicsPipelineCore(in SDL_GPUGraphicsPipelineCreateInfo createInfo) =>
        Made(Xdl.SDL_CreateGPUGraphicsPipeline(Device, createInfo), "graphics pipeline");

    /// <inheritdoc cref="CreateShaderCore" />
    internal override Pointer<SDL_GPUComputePipeline> CreateComputePipelineCore(in SDL_GPUComputePipelineCreateInfo createInfo, byte structuredReadOnlyStorageBuffers, byte structuredReadWriteStorageBuffers) =>
        Made(Xdl.SDL_CreateGPUComputePipeline(Device, createInfo), "compute pipeline");

    /// <summary>
    /// Each release passes Device, so a resource must be released on the same device that made it.
    /// </summary>
    internal override void ReleaseTextureCore(Pointer<SDL_GPUTexture> texture) => Xdl.SDL_ReleaseGPUTexture(Device, texture);

    internal override void ReleaseBufferCore(Pointer<SDL_GPUBuffer> buffer) => Xdl.SDL_ReleaseGPUBuffer(Device, buffer);

    internal override void ReleaseTransferBufferCore(Pointer<SDL_GPUTransferBuffer> transferBuffer) => Xdl.SDL_ReleaseGPUTransferBuffer(Device, transferBuffer);

    internal override void ReleaseSamplerCore(Pointer<SDL_GPUSampler> sampler) => Xdl.SDL_ReleaseGPUSampler(Device, sampler);

    internal override void ReleaseShaderCore(Pointer<SDL_GPUShader> shader) => Xdl.SDL_ReleaseGPUShader(Device, shader);

    internal override void ReleaseGraphicsPipelineCore(Pointer<SDL_GPUGraphicsPipeline> pipeline) => Xdl.SDL_ReleaseGPUGraphicsPipeline(Device, pipeline);

    internal override void ReleaseComputePipelineCore(Pointer<SDL_GPUComputePipeline> pipeline) => Xdl.SDL_ReleaseGPUComputePipeline(Device, pipeline);

    /// <summary>
    /// Reports whether the GPU has finished the work the fence tracks, without waiting for it.
    /// </summary>
    internal override bool QueryFenceCore(Pointer<SDL_GPUFence> fence) => Xdl.SDL_QueryGPUFence(Device, fence);

    internal override void ReleaseFenceCore(Pointer<SDL_GPUFence> fence) => Xdl.SDL_ReleaseGPUFence(Device, fence);

    /// <summary>
    /// Builds the native handle array in the order of the fences. If waitAll is true, SDL blocks
    /// until every fence signals; if false, it returns once any fence signals.
    /// </summary>
    internal override void WaitForFencesCore(ReadOnlySpan<GpuFence> fences, bool waitAll) =>
        Xdl.SDL_WaitForGPUFences(Device, waitAll, Pointers(fences, fence => fence.Pointer));

    /// <summary>
    /// Destroys the device, then lets go of the video it started.
    /// </summary>
    internal override void DestroyCore()
    {
        // The device goes first because it was made after video started. Quitting video while the
        // device exists would reverse the order Create set up.
        Xdl.SDL_DestroyGPUDevice(Device);
        Xdl.SDL_QuitSubSystem(SDL_InitFlags.SDL_INIT_VIDEO);
    }
}
