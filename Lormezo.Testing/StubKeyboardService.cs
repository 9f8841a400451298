using Lormezo.Gpu;
using Lormezo.Input;
using XdlSharp;

namespace Lormezo.Testing;

/// <summary>
/// The headless test keyboard, backed by the real <see cref="KeyboardService"/>.
/// </summary>
public sealed class StubKeyboardService : IKeyboardService
{
	/// <summary>
	/// Every simulated key event reports this one keyboard, so handlers always see the same device
	/// id.
	/// </summary>
	private const SDL_KeyboardID KeyboardId = (SDL_KeyboardID)1;

	/// <summary>
	/// Owns its own real service, so subscriptions and raised events go through the real ordering
	/// and scope logic.
	/// </summary>
	private readonly KeyboardService _keyboardService = new KeyboardService(new AppControl());
	private bool _raising;

	public event InputEventHandler<KeyEventArgs>? KeyDown
	{
		add { _keyboardService.KeyDown += value; }
		remove { _keyboardService.KeyDown -= value; }
	}

	public event InputEventHandler<KeyEventArgs>? KeyUp
	{
		add { _keyboardService.KeyUp += value; }
		remove { _keyboardService.KeyUp -= value; }
	}

	public void SubscribeKeyDown(int order, InputEventHandler<KeyEventArgs> handler) =>
		_keyboardService.SubscribeKeyDown(order, handler);

	public void SubscribeKeyUp(int order, InputEventHandler<KeyEventArgs> handler) =>
		_keyboardService.SubscribeKeyUp(order, handler);

	public void SubscribeKeyDown(ViewScope viewScope, int order, InputEventHandler<KeyEventArgs> handler) =>
		_keyboardService.SubscribeKeyDown(viewScope, order, handler);

	public void SubscribeKeyUp(ViewScope viewScope, int order, InputEventHandler<KeyEventArgs> handler) =>
		_keyboardService.SubscribeKeyUp(viewScope, order, handler);

	/// <summary>Reports <paramref name="scancode"/> pressed on <paramref name="viewScope"/>, as if the user pressed it.</summary>
	public void Down(Scancode scancode, ViewScope viewScope = default) => Raise(scancode, viewScope, true);

	/// <summary>Reports <paramref name="scancode"/> released on <paramref name="viewScope"/>, as if the user released it.</summary>
	public void Up(Scancode scancode, ViewScope viewScope = default) => Raise(scancode, viewScope, false);

	/// <summary>Reports <paramref name="scancode"/> pressed then released on <paramref name="viewScope"/>, as if tapped.</summary>
	public void Press(Scancode scancode, ViewScope viewScope = default)
	{
		Down(scancode, viewScope);
		Up(scancode, viewScope);
	}

	/// <summary>
	/// Validation runs before the reentrancy guard, so a bad scancode throws without touching the
	/// flag.
	/// </summary>
	private void Raise(Scancode scancode, ViewScope viewScope, bool isPressed)
	{
		ValidateScancode(scancode);

		// A handler that raised another key would nest dispatch inside dispatch; this rejects it
		// rather than reorder events.
		if (_raising)
		{
			throw new InvalidOperationException($"{nameof(StubKeyboardService)} cannot be called from one of its own event handlers.");
		}

		_raising = true;

		// The flag is cleared in finally, so a throwing handler does not leave the stub locked for
		// later calls.
		try
		{
			// The key is derived with no modifiers, so a shifted mapping is never reported.
			var virtualKey = GetVirtualKey(scancode);
			_keyboardService.OnKeyEvent(viewScope, KeyboardId, scancode, virtualKey, isPressed, 0);
		}
		finally
		{
			_raising = false;
		}
	}

	private static VirtualKey GetVirtualKey(Scancode scancode) =>
		Xdl.SDL_GetKeyFromScancode(scancode, SDL_Keymod.SDL_KMOD_NONE, key_event: true);

	/// <summary>
	/// Checks it is a value a real SDL key event carries. <c>SDL_SCANCODE_COUNT</c> is
	/// not a key at all, yet it is an ordinary member of the enum, so naming the type
	/// is not enough.
	/// </summary>
	internal static void ValidateScancode(Scancode scancode)
	{
		if (scancode == Scancode.SDL_SCANCODE_COUNT || !Enum.IsDefined(scancode))
		{
			throw new ArgumentOutOfRangeException(nameof(scancode), scancode, "Not a scancode.");
		}
	}
}
