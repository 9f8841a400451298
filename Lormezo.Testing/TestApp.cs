using Lormezo.App;
using Lormezo.Audio;
using Lormezo.DependencyInjection;
using Lormezo.Gpu;
using Lormezo.Headless;
using Lormezo.Input;
using Lormezo.Text;

namespace Lormezo.Testing;

/// <summary>
/// Registers the headless test stand-ins for an app builder.
/// </summary>
/// <remarks>
/// <para>
/// The window, event source, and GPU device are registered as stubs; this is
/// the suite's composition root. It adds the fonts it needs, the input and
/// platform services, the <see cref="InputAutomation"/> facade, and the
/// determinism hooks, then returns the builder unbuilt.
/// </para>
/// <para>The headless defaults it applies are:</para>
/// <list type="bullet">
/// <item><description><see cref="FixedStepFrameClock"/>, a deterministic clock.</description></item>
/// <item><description><see cref="StubGpuDevice"/>, which issues no GPU commands.</description></item>
/// <item><description><see cref="StubFontSystem"/>, on the stub device, so text resources land on it.</description></item>
/// <item><description>A <see cref="PlatformInfo"/> with no real native library folder, and stubs for the settings, cursor, display, and clipboard services.</description></item>
/// <item><description>An isolated config with no command console.</description></item>
/// </list>
/// </remarks>
public static class TestApp
{
	/// <summary>
	/// Creates a builder for a headless test app, with the headless services from this
	/// class's remarks already registered.
	/// </summary>
	/// <param name="options">
	/// The options for the stub GPU device, or null for none.
	/// </param>
	public static LormezoAppBuilder CreateBuilder(StubGpuDeviceOptions? options = null)
	{
		var builder = new LormezoAppBuilder();

		// Created lazily on first resolve, so options are read then.
		builder.AddSingleton<StubGpuDevice>(_ => StubGpuDevice.Create(options));
		// The alias makes GpuDevice resolve to the same stub singleton, not a second instance.
		builder.AddAlias<GpuDevice, StubGpuDevice>();
		builder.AddSingleton<StubEventSource>(provider => new StubEventSource(provider.GetRequiredService<FrameClock>()));
		builder.AddAlias<IEventSource, StubEventSource>();
		builder.AddSingleton<IWindowFactory>(provider => new StubWindowFactory(provider.GetRequiredService<StubGpuDevice>(), provider.GetRequiredService<StubEventSource>()));
		builder.AddSingleton<StubFontSystem>(provider => new StubFontSystem(glyphWidth: 8, lineHeight: 16, provider.GetRequiredService<StubGpuDevice>()));
		builder.AddAlias<IFontSystem, StubFontSystem>();

		// Real GPU services on the stub device, which issues no commands.
		builder.UseGpu();

		// Audio stubs: PipeWire/ALSA device access is unavailable in CI
		builder.AddSingleton<StubAudioSystem>(_ => new StubAudioSystem());
		// Both audio interfaces resolve through the alias chain to the one stub instance.
		builder.AddAlias<AudioSystem, StubAudioSystem>();
		builder.AddAlias<IAudioSystem, AudioSystem>();

		// Register the well-known type with null native lib folder (no native libs needed)
		builder.AddSingleton<PlatformInfo>(new PlatformInfo(nativeLibArchitectureFolder: null));

		// Platform service stubs
		builder.AddSingleton<ICursorService>(_ => new StubCursorService());
		builder.AddSingleton<IClipboardService>(_ => new StubClipboardService());
		builder.AddSingleton<IPlatformSettings>(_ => new StubPlatformSettings());
		builder.AddSingleton<IDisplayService>(_ => new StubDisplayService());

		// Test mode is set on the LormezoConfig when it is activated.
		builder.OnActivated((instance, _) =>
		{
			if (instance is LormezoConfig config)
			{
				// Applied on activation, so it overrides whatever the config was built with.
				config.IsIsolated = true;
				config.EnableCommandConsole = false;
			}
		});

		// The determinism hooks. The clock is a fixed step rather than the
		// wall-clock one, so game time advances by a constant step.
		builder.AddSingleton<LormezoFrameClock>(_ => new FixedStepFrameClock());
		// Built on the real input services, so automated input passes through the same dispatch as
		// the app.
		builder.AddSingleton<InputAutomation>(provider => new InputAutomation
		(
			provider.GetRequiredService<WindowRegistry>(),
			provider.GetRequiredService<MouseService>(),
			provider.GetRequiredService<KeyboardService>(),
			provider.GetRequiredService<TextInputService>(),
			provider.GetRequiredService<GamepadService>(),
			provider.GetRequiredService<FrameClock>()
		));
		builder.AddSingleton<TestInput>(provider => new TestInput(provider.GetRequiredService<InputAutomation>()));

		return builder;
	}
}
