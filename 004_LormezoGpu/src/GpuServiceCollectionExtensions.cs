using Lormezo.DependencyInjection;

namespace Lormezo.Gpu;

public static class GpuServiceCollectionExtensions
{
    /// <summary>
    /// Adds the GPU services, on the <see cref="GpuDevice"/> registered; a device already registered
    /// is kept.
    /// </summary>
    public static ServiceCollection UseGpu(this ServiceCollection services)
    {
        services.AddSingleton(provider => new GpuMemorySystem(provider.GetRequiredService<GpuDevice>()));
        return services;
    }
}
