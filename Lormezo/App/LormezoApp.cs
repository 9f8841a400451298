using Lormezo.Core.Updates;
using Lormezo.DependencyInjection;
using Lormezo.Gpu;
using Lormezo.Input;

namespace Lormezo.App;

/// <summary>
/// A built app: its services and its windows, run a frame at a time until <see cref="AppControl"/> is
/// asked to quit.
/// </summary>
public sealed class LormezoApp : IDisposable
{
    private readonly LormezoFrameClock _frameClock;
    private readonly IEventSource _eventSource;
    private readonly UpdateRunner _updates;
    private readonly WindowRegistry _windows;
    private readonly GpuDevice _gpuDevice;
    private readonly AppControl _appControl;

    internal LormezoApp(ServiceProvider services)
    {
        Services = services;
        _frameClock = services.GetRequiredService<LormezoFrameClock>();
        _eventSource = services.GetRequiredService<IEventSource>();
        _updates = services.GetRequiredService<UpdateRunner>();
        _windows = services.GetRequiredService<WindowRegistry>();
        _gpuDevice = services.GetRequiredService<GpuDevice>();
        _appControl = services.GetRequiredService<AppControl>();
    }

    public ServiceProvider Services { get; }

    /// <summary>
    /// Runs frames until the app is asked to quit.
    /// </summary>
    public void Run()
    {
        while (!_appControl.IsQuitRequested)
        {
            RunFrame();
        }
    }

    /// <summary>
    /// Runs one frame: starts it on the clock, takes the platform's events, runs every updatable by
    /// order, then submits a command buffer holding each renderable window's swapchain texture.
    /// </summary>
    public void RunFrame()
    {
        _frameClock.StartFrame();
        _eventSource.Process();
        _updates.Update();

        foreach (var window in _windows.Windows)
        {
            if (window.IsRenderable)
            {
                var commandBuffer = _gpuDevice.AcquireCommandBuffer();
                window.TryWaitAndAcquireSwapchainTexture(commandBuffer, out _);
                commandBuffer.Submit();
            }
        }
    }

    /// <summary>
    /// Closes the windows, then disposes the services the app made.
    /// </summary>
    public void Dispose()
    {
        foreach (var window in _windows.Windows)
        {
            window.Dispose();
        }

        Services.Dispose();
    }
}
