using Lormezo.Gpu;

namespace Lormezo.Testing;

/// <summary>
/// Registered as the <see cref="IWindowFactory"/> for headless test apps.
/// Creates <see cref="StubWindow"/> instances on the <see cref="StubGpuDevice"/>.
/// </summary>
internal sealed class StubWindowFactory : IWindowFactory
{
	private readonly StubGpuDevice _gpuDevice;
	private readonly StubEventSource _eventSource;

	internal StubWindowFactory(StubGpuDevice gpuDevice, StubEventSource eventSource)
	{
		_gpuDevice = gpuDevice;
		_eventSource = eventSource;
	}

	/// <summary>
	/// The gpuDevice argument is ignored; windows are always created on the stub device given at
	/// construction.
	/// </summary>
	public Window CreateWindow(ViewScope viewScope, GpuDevice gpuDevice, LormezoFrameClock frameClock, WindowConfig config, PlatformInfo platformInfo) =>
	new StubWindow(_gpuDevice, _eventSource, viewScope, frameClock, platformInfo, config);
}
