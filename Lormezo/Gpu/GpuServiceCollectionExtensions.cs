using Lormezo.DependencyInjection;

namespace Lormezo.Gpu;

public static class GpuServiceCollectionExtensions
{
    /// <summary>
    /// Adds the GPU services, on the <see cref="GpuDevice"/> registered; a device already registered
    /// is kept, and where there is none, the <see cref="SdlGpuDevice"/> is.
    /// </summary>
    public static ServiceCollection UseGpu(this ServiceCollection services)
    {
        if (!services.IsRegistered<GpuDevice>())
        {
            services.AddSingleton<GpuDevice>(_ => SdlGpuDevice.Create());
        }

        services.AddSingleton(provider => new GpuMemorySystem(provider.GetRequiredService<GpuDevice>()));
        return services;
    }
}
