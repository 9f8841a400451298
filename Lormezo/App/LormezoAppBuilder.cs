using Lormezo.Core.Updates;
using Lormezo.DependencyInjection;
using Lormezo.Gpu;
using Lormezo.Input;

namespace Lormezo.App;

/// <summary>
/// The services an app is made of; <see cref="Build"/> adds the engine's own where none is registered
/// and makes the app.
/// </summary>
public sealed class LormezoAppBuilder : ServiceCollection
{
    /// <summary>
    /// Builds the services, every singleton once, and opens the main window through the registered
    /// <see cref="IWindowFactory"/>, on the registered <see cref="GpuDevice"/> and
    /// <see cref="PlatformInfo"/>.
    /// </summary>
    public LormezoApp Build()
    {
        UpdateRunner.AddTo(this);
        AddDefault(_ => new LormezoFrameClock());
        AddDefaultAlias<FrameClock, LormezoFrameClock>();
        AddDefault(_ => new WindowRegistry());
        AddDefault(_ => new AppControl());
        AddDefault(provider => new KeyboardService(provider.GetRequiredService<AppControl>()));
        AddDefault(_ => new MouseService());
        AddDefault(_ => new TextInputService());
        AddDefault(_ => new GamepadService());
        AddDefaultAlias<IKeyboardService, KeyboardService>();
        AddDefaultAlias<IGamepadService, GamepadService>();
        AddDefault(_ => new LormezoConfig());
        AddDefault(_ => new WindowConfig());
        AddDefault(_ => new LormezoFactory());
        AddDefault(_ => new PlatformInfo(nativeLibArchitectureFolder: null));

        var services = BuildServiceProvider();
        var window = services.GetRequiredService<IWindowFactory>().CreateWindow(
            default,
            services.GetRequiredService<GpuDevice>(),
            services.GetRequiredService<LormezoFrameClock>(),
            services.GetRequiredService<WindowConfig>(),
            services.GetRequiredService<PlatformInfo>());
        services.GetRequiredService<WindowRegistry>().Add(window);
        return new LormezoApp(services);
    }

    private void AddDefault<T>(Func<ServiceProvider, T> factory)
    {
        if (!IsRegistered<T>())
        {
            AddSingleton(factory);
        }
    }

    private void AddDefaultAlias<TAlias, TTarget>() where TTarget : TAlias
    {
        if (!IsRegistered<TAlias>())
        {
            AddAlias<TAlias, TTarget>();
        }
    }
}
