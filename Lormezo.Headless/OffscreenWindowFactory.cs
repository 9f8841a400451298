using XdlSharp;

namespace Lormezo.Headless;

/// <summary>
/// Creates <see cref="OffscreenWindow"/>s that render into GPU textures and read the frames back.
/// </summary>
internal sealed class OffscreenWindowFactory : IWindowFactory
{
	readonly LormezoFactory _lormezoFactory;

	internal OffscreenWindowFactory(LormezoFactory lormezoFactory)
	{
		_lormezoFactory = lormezoFactory;
	}

	public Window CreateWindow(
		ViewScope viewScope,
		Lormezo.Gpu.GpuDevice gpuDevice,
		LormezoFrameClock frameClock,
		WindowConfig config,
		PlatformInfo platformInfo)
	{
		// Checked before the type test, whose message calls GetType() and would throw on a null
		// device.
		if (gpuDevice is null)
		{
			throw new LormezoInitializationException(
				"Headless mode renders into GPU textures and needs a GPU device. Register " +
				"rendering with UseDefaultRendering or call UseGpu().");
		}

		// Only SdlGpuDevice is accepted, since frames are read back from its textures.
		if (gpuDevice is not Lormezo.Gpu.SdlGpuDevice)
		{
			throw new LormezoInitializationException(
				"Headless mode reads frames back from the GPU, which " + gpuDevice.GetType().Name +
				" does not render.");
		}

		// The format must work both as a color target and as a sampler source for the 2D textures
		// that frames render into.
		var colorTargetFormat = OffscreenWindow.SelectColorTargetFormat(
			format => gpuDevice.IsTextureFormatSupported(
				format,
				Lormezo.Gpu.TextureType.Type2D,
				Lormezo.Gpu.TextureUsage.ColorTarget | Lormezo.Gpu.TextureUsage.Sampler));

		// Falls back to the default size when the config leaves the size unset.
		var (width, height) = config.Size ?? LormezoFactory.DefaultSize;

		// The SDL window backs only the Vulkan/Metal swap chain; rendering targets textures, so it
		// stays hidden. The window is not claimed either: claiming it for the device would
		// register the swap chain that a Vulkan device presents to, and the app's frames render to
		// textures, not the window - presenting them would leave the window without any frame.
		return _lormezoFactory.CreateUnclaimedWindow(
			new SdlWindowParameters(config.Title, width, height, SDL_WindowFlags.Hidden),
			(sdlWindow, sdlWindowId) => new OffscreenWindow(
				viewScope,
				sdlWindow,
				gpuDevice,
				colorTargetFormat,
				sdlWindowId,
				frameClock,
				platformInfo));
	}
}
