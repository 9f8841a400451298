using Lormezo.Content;
using Lormezo.Gpu;
using XdlSharp;

namespace Lormezo.Headless;

/// <summary>
/// A hidden SDL window whose frames render into a GPU texture instead of a swap chain, so the last
/// frame can be read back as an <see cref="Image"/>. Nothing on a desktop reaches it: it is never
/// shown, and what a desktop would apply (grabs, dragging, icons, shapes, dialogs) is kept or refused.
/// </summary>
internal sealed class OffscreenWindow : Window
{
	/// <summary>
	/// The formats frames may render into, the one a swap chain would most likely have first.
	/// </summary>
	private static readonly TextureFormat[] ColorTargetFormats =
		[TextureFormat.B8G8R8A8UnormSrgb, TextureFormat.R8G8B8A8UnormSrgb, TextureFormat.R8G8B8A8Unorm];

	private readonly Pointer<SDL_Window> _sdlWindow;
	private readonly GpuDevice _gpuDevice;
	private bool _textInputActive;

	/// <summary>
	/// The texture frames render into, made at the first frame and again when the size changes.
	/// </summary>
	private Texture? _frame;

	/// <param name="sdlWindowId">SDL's id of the window, which its events name; no platform events reach
	/// an offscreen window, so it is not kept.</param>
	internal OffscreenWindow(
		ViewScope viewScope,
		Pointer<SDL_Window> sdlWindow,
		GpuDevice gpuDevice,
		TextureFormat colorTargetFormat,
		SDL_WindowID sdlWindowId,
		LormezoFrameClock frameClock,
		PlatformInfo platformInfo)
		: base(viewScope, frameClock, platformInfo, WindowCloseBehavior.QuitApp, GetRenderSize(sdlWindow), Xdl.SDL_GetWindowPixelDensity(sdlWindow), Xdl.SDL_GetWindowDisplayScale(sdlWindow))
	{
		_sdlWindow = sdlWindow;
		_gpuDevice = gpuDevice;
		ColorTargetFormat = colorTargetFormat;
	}

	public override float PixelDensity => Xdl.SDL_GetWindowPixelDensity(_sdlWindow);

	public override float DisplayScale => Xdl.SDL_GetWindowDisplayScale(_sdlWindow);

	public override Display Display
	{
		get
		{
			var id = Xdl.SDL_GetDisplayForWindow(_sdlWindow);
			Xdl.SDL_GetDisplayBounds(id, out var bounds);
			Xdl.SDL_GetDisplayUsableBounds(id, out var usableBounds);
			return new Display(new DisplayId(id), ToRectangle(bounds), ToRectangle(usableBounds), PixelDensity, Xdl.SDL_GetDisplayContentScale(id));
		}
	}

	public override ShortSize RenderSizeInPixels => GetRenderSize(_sdlWindow);

	/// <summary>
	/// Setting the size resizes the SDL window and refreshes <see cref="Window.PixelSize"/> at once,
	/// since no platform event reports it.
	/// </summary>
	public override Size<uint> Size
	{
		get
		{
			Xdl.SDL_GetWindowSize(_sdlWindow, out var width, out var height);
			return new((uint)width, (uint)height);
		}
		set
		{
			Xdl.SDL_SetWindowSize(_sdlWindow, (int)value.Width, (int)value.Height);
			Xdl.SDL_SyncWindow(_sdlWindow);
			OnPixelSizeChanged(FrameClock.ElapsedNanoseconds);
		}
	}

	public override Vector2Int Position
	{
		get
		{
			Xdl.SDL_GetWindowPosition(_sdlWindow, out var x, out var y);
			return new(x, y);
		}
		set => Xdl.SDL_SetWindowPosition(_sdlWindow, value.X, value.Y);
	}

	public override TextureFormat ColorTargetFormat { get; }

	public override bool MouseGrab { get; set; }

	public override bool WindowRelativeMouseMode { get; set; }

	public override bool AlwaysOnTop { get; set; }

	public override bool IsVisible => false;

	public override bool IsRenderable => true;

	public override bool Draggable { get; set; }

	internal override bool IsTextInputActive => _textInputActive;

	/// <summary>
	/// Picks the first of the formats frames may render into that <paramref name="isSupported"/>
	/// accepts.
	/// </summary>
	internal static TextureFormat SelectColorTargetFormat(Func<TextureFormat, bool> isSupported)
	{
		foreach (var format in ColorTargetFormats)
		{
			if (isSupported(format))
			{
				return format;
			}
		}

		throw new LormezoInitializationException("The GPU device renders into none of " + string.Join(", ", ColorTargetFormats) + ".");
	}

	/// <summary>
	/// Reads the last frame back from the GPU, once the work submitted before is done.
	/// </summary>
	internal Image ReadLastFrame()
	{
		if (_frame is null)
		{
			throw new InvalidOperationException($"Window {ViewScope.Id} has rendered no frame yet.");
		}

		var pixels = new byte[_frame.Format.CalculateSizeInBytes(_frame.Size.Width, _frame.Size.Height)];
		_gpuDevice.AcquireCommandBuffer().SubmitAndDownloadTexture(_frame, pixels);
		var pixelFormat = _frame.Format is TextureFormat.B8G8R8A8UnormSrgb ? SDL_PixelFormat.SDL_PIXELFORMAT_ARGB8888 : SDL_PixelFormat.SDL_PIXELFORMAT_ABGR8888;
		return new Image(_frame.Size, pixelFormat, pixels);
	}

	public override bool Sync() => Xdl.SDL_SyncWindow(_sdlWindow);

	public override bool Show() => false;

	public override bool Hide() => true;

	public override bool Raise() => false;

	public override bool Minimize() => false;

	public override void SetHitTest(Func<Vector2Int, HitTestResult>? callback)
	{
	}

	public override void SetFullscreenBorderless(bool fullscreen)
	{
	}

	public override bool SetIcon(Image icon) => false;

	/// <summary>
	/// Hands out the texture frames render into, made anew at the window's current render size.
	/// </summary>
	public override bool TryWaitAndAcquireSwapchainTexture(CommandBuffer commandBuffer, out SwapchainTexture swapchainTexture)
	{
		var size = RenderSizeInPixels;

		if (_frame?.Size != size)
		{
			_frame?.Dispose();
			_frame = _gpuDevice.CreateTexture(size, ColorTargetFormat, TextureUsage.ColorTarget | TextureUsage.Sampler);
		}

		swapchainTexture = new SwapchainTexture(_frame.SdlGpuTexture, size, ColorTargetFormat, _frame.Usage);
		return true;
	}

	public override void Dispose()
	{
		_frame?.Dispose();
		_frame = null;
		Xdl.SDL_DestroyWindow(_sdlWindow);
		Xdl.SDL_QuitSubSystem(SDL_InitFlags.SDL_INIT_VIDEO);
	}

	internal override void SetShapeCore(BitMask shape)
	{
	}

	internal override void ShowModalMessageBoxCore(MessageBoxSeverity severity, string title, string message) =>
		throw new LormezoException("An offscreen window shows no message boxes.");

	internal override FileDialogResult ShowModalOpenFileDialogCore(IReadOnlyList<FileDialogFilter> filters, string? defaultLocation, bool allowMany) =>
		FileDialogResult.Failed("An offscreen window has no file dialogs.");

	internal override FileDialogResult ShowModalSaveFileDialogCore(IReadOnlyList<FileDialogFilter> filters, string? defaultLocation) =>
		FileDialogResult.Failed("An offscreen window has no file dialogs.");

	internal override void StartTextInput() => _textInputActive = true;

	internal override void StopTextInput() => _textInputActive = false;

	private static ShortSize GetRenderSize(Pointer<SDL_Window> sdlWindow)
	{
		Xdl.SDL_GetWindowSizeInPixels(sdlWindow, out var width, out var height);
		return new((ushort)width, (ushort)height);
	}

	private static Rectangle ToRectangle(SDL_Rect rect) => new(rect.x, rect.y, rect.w, rect.h);
}
