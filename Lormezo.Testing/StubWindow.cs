/*
 * Keeps a window's size, position, fullscreen, visibility and text-input state in plain fields,
 * with no native window behind it. It remembers a separate windowed size and position, so leaving
 * borderless fullscreen brings back the last windowed geometry. Size changes queue a resize on the
 * shared StubEventSource, and each acquired swapchain texture is created by the StubGpuDevice at
 * the current render size. The display and its bounds always come from StubDisplayService.
 */
using Lormezo.Content;
using Lormezo.Gpu;

namespace Lormezo.Testing;

/// <summary>
/// A headless test window. It has no backing native window and an explicit
/// <see cref="PixelDensity"/>, so size conversions are testable. There is no
/// display server in a headless run, so <see cref="PixelDensity"/>,
/// <see cref="DisplayScale"/>, and <see cref="Display"/> are fixed rather
/// than read from the platform.
/// </summary>
public sealed class StubWindow : Window
{
	private readonly StubGpuDevice _gpuDevice;
	private readonly StubEventSource _eventSource;
	private readonly bool _transparent;
	private Size<uint> _size;
	private Vector2Int _position;
	private Size<uint> _windowedSize;
	private Vector2Int _windowedPosition;
	private bool _fullscreen;
	private bool _visible;
	private bool _textInputActive;
	private bool _draggable;

	internal StubWindow(StubGpuDevice gpuDevice, StubEventSource eventSource, ViewScope viewScope, LormezoFrameClock frameClock, PlatformInfo platformInfo, WindowConfig config) : base(viewScope, frameClock, platformInfo, config.CloseBehavior, ToRenderSize(GetInitialSize(config)), 1f, 1f)
	{
		_gpuDevice = gpuDevice;
		_eventSource = eventSource;
		_transparent = config.Transparent;
		// The windowed size comes from the config even when the window starts fullscreen, so a
		// later SetFullscreenBorderless(false) restores that size instead of the display size.
		_windowedSize = config.Size ?? LormezoFactory.DefaultSize;
		_windowedPosition = GetPosition(config.Position, _windowedSize);
		_fullscreen = config.Fullscreen;
		_size = GetInitialSize(config);
		// A fullscreen window starts at the display origin. A windowed one starts at the explicit
		// or centered position from GetPosition.
		_position = _fullscreen ? new Vector2Int(StubDisplayService.Display.Bounds.X, StubDisplayService.Display.Bounds.Y) : _windowedPosition;
		_visible = config.InitiallyVisible;
		AlwaysOnTop = config.AlwaysOnTop;
	}

	/// <inheritdoc />
	public override float PixelDensity => 1f;

	/// <inheritdoc />
	public override float DisplayScale => 1f;

	/// <inheritdoc />
	public override Display Display => StubDisplayService.Display;

	/// <inheritdoc />
	public override bool Sync() => true;

	/// <inheritdoc />
	public override ShortSize RenderSizeInPixels => ToRenderSize(_size);

	/// <inheritdoc />
	public override Size<uint> Size
	{
		get => _size;
		set
		{
			_size = value;

			// While fullscreen, a new size changes only the current size and keeps the remembered
			// windowed size for restoring.
			if (!_fullscreen)
			{
				_windowedSize = value;
			}

			// A resize is queued on every set, even when the value is unchanged.
			_eventSource.QueueResize(this);
		}
	}

	/// <inheritdoc />
	public override TextureFormat ColorTargetFormat => TextureFormat.B8G8R8A8UnormSrgb;

	/// <inheritdoc />
	public override bool MouseGrab { get; set; }

	/// <inheritdoc />
	public override bool WindowRelativeMouseMode { get; set; }

	/// <inheritdoc />
	public override bool AlwaysOnTop { get; set; }

	/// <inheritdoc />
	public override bool IsVisible => _visible;

	/// <inheritdoc />
	public override bool IsRenderable => _visible;

	/// <inheritdoc />
	public override bool Show()
	{
		_visible = true;
		return true;
	}

	/// <inheritdoc />
	public override bool Hide()
	{
		_visible = false;
		return true;
	}

	/// <inheritdoc />
	public override bool Raise() => true;

	/// <inheritdoc />
	public override bool Minimize() => false;

	/// <inheritdoc />
	public override bool Draggable
	{
		get => _draggable;
		set => _draggable = value;
	}

	/// <inheritdoc />
	public override void SetHitTest(Func<Vector2Int, HitTestResult>? callback) => _draggable = false;

	/// <inheritdoc />
	internal override void SetShapeCore(BitMask shape)
	{
		// Only a non-transparent window rejects a shape. A transparent one accepts it and stores
		// nothing.
		if (!_transparent)
		{
			throw new LormezoException("A window takes a shape only when it is created with WindowConfig.Transparent.");
		}
	}

	/// <inheritdoc />
	public override Vector2Int Position
	{
		get => _position;
		set
		{
			_position = value;

			// As with Size, a position set while fullscreen leaves the remembered windowed
			// position alone.
			if (!_fullscreen)
			{
				_windowedPosition = value;
			}
		}
	}

	/// <inheritdoc />
	public override bool TryWaitAndAcquireSwapchainTexture(CommandBuffer commandBuffer, out SwapchainTexture swapchainTexture)
	{
		ArgumentNullException.ThrowIfNull(commandBuffer);

		// Acquisition never fails or waits. Each call asks the device for a new texture at the
		// current render size.
		swapchainTexture = _gpuDevice.CreateSwapchainTexture(RenderSizeInPixels, ColorTargetFormat);
		return true;
	}

	/// <inheritdoc />
	public override void SetFullscreenBorderless(bool fullscreen)
	{
		// Returns early when the mode is unchanged, so no resize is queued.
		if (fullscreen == _fullscreen)
		{
			return;
		}

		_fullscreen = fullscreen;
		var bounds = Display.Bounds;
		// Entering fullscreen takes the display bounds, and leaving it restores the remembered
		// windowed size and position.
		_size = fullscreen ? new Size<uint>((uint)bounds.Width, (uint)bounds.Height) : _windowedSize;
		_position = fullscreen ? new Vector2Int(bounds.X, bounds.Y) : _windowedPosition;
		_eventSource.QueueResize(this);
	}

	/// <inheritdoc />
	public override bool SetIcon(Image icon)
	{
		ArgumentNullException.ThrowIfNull(icon);
		return true;
	}

	/// <inheritdoc />
	internal override void ShowModalMessageBoxCore(MessageBoxSeverity severity, string title, string message) =>
		throw new LormezoException("A test app has no message boxes.");

	/// <inheritdoc />
	internal override FileDialogResult ShowModalOpenFileDialogCore(IReadOnlyList<FileDialogFilter> filters, string? defaultLocation, bool allowMany) =>
		FileDialogResult.Failed("A test app has no file dialogs.");

	/// <inheritdoc />
	internal override FileDialogResult ShowModalSaveFileDialogCore(IReadOnlyList<FileDialogFilter> filters, string? defaultLocation) =>
		FileDialogResult.Failed("A test app has no file dialogs.");

	/// <inheritdoc />
	internal override bool IsTextInputActive => _textInputActive;

	/// <inheritdoc />
	internal override void StartTextInput() => _textInputActive = true;

	/// <inheritdoc />
	internal override void StopTextInput() => _textInputActive = false;

	/// <inheritdoc />
	public override void Dispose()
	{
	}

	private static Size<uint> GetInitialSize(WindowConfig config)
	{
		if (config.Fullscreen)
		{
			var bounds = StubDisplayService.Display.Bounds;
			return new Size<uint>((uint)bounds.Width, (uint)bounds.Height);
		}

		return config.Size ?? LormezoFactory.DefaultSize;
	}

	private static Vector2Int GetPosition(WindowPosition? position, Size<uint> size)
	{
		// A non-centered position uses its SdlX and SdlY as they are. A null or centered one is
		// centered on the display with integer division: for 1920x1080 bounds at (0,0) and an
		// 800x600 window, the result is (560, 240).
		if (position is { IsCentered: false } explicitPosition)
		{
			return new Vector2Int(explicitPosition.SdlX, explicitPosition.SdlY);
		}

		var bounds = StubDisplayService.Display.Bounds;
		return new Vector2Int(bounds.X + (bounds.Width - (int)size.Width) / 2, bounds.Y + (bounds.Height - (int)size.Height) / 2);
	}

	/// <summary>
	/// Each dimension is cast to ushort, so a value above 65535 keeps only its low 16 bits.
	/// </summary>
	private static ShortSize ToRenderSize(Size<uint> size) => new ShortSize((ushort)size.Width, (ushort)size.Height);
}
