using Lormezo.DependencyInjection;
using Lormezo.Gpu;

namespace Lormezo.Models;

public static class ModelLoadingExtensions
{
    /// <summary>
    /// Registers GPU services first, because the loader and instance factory depend on
    /// GpuMemorySystem.
    /// </summary>
    public static ServiceCollection RegisterModelLoading(this ServiceCollection services)
    {
        services.UseGpu();
        services.AddSingleton<IModelLoader, ModelLoader>();
        services.AddSingleton<ModelInstanceFactory>();
        return services;
    }
}
