using Lormezo.Content;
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
        // The content source and image decoder the loader reads with, unless the app has its own.
        if (!services.IsRegistered<ContentSource>())
        {
            services.AddSingleton<ContentSource>();
        }

        if (!services.IsRegistered<IImageDecoder>())
        {
            services.AddSingleton<IImageDecoder>(_ => new StbImageDecoder());
        }

        services.AddSingleton<IModelLoader, ModelLoader>();
        services.AddSingleton<ModelInstanceFactory>();
        return services;
    }
}
