using Lormezo;
using Lormezo.App;
using Lormezo.DependencyInjection;
using Lormezo.Input;
using System;
using System.IO;

namespace Lormezo.Headless
{
    public static class HeadlessExtensions
    {
        /// <summary>
        /// The environment variable name that opts an app into headless mode.
        /// </summary>
        internal const string HeadlessVariable = "LORMEZO_HEADLESS";

        /// <summary>
        /// Registers headless (CI) mode. Opt-in via the <c>LORMEZO_HEADLESS</c> environment
        /// variable. When headless, register this before the rest of the framework so its
        /// window factory and automation services win.
        /// </summary>
        public static LormezoAppBuilder AddHeadlessSupport(this LormezoAppBuilder builder)
        {
            return builder.AddHeadlessSupport(Environment.GetEnvironmentVariable);
        }

        internal static LormezoAppBuilder AddHeadlessSupport(this LormezoAppBuilder builder, Func<string, string?> getVariable)
        {
            ArgumentNullException.ThrowIfNull(builder);

            // Without the opt-in variable the builder is returned untouched, so normal runs get
            // none of these services.
            if (!LormezoConfigEnvironment.ResolveBoolean(false, HeadlessVariable, getVariable(HeadlessVariable)))
            {
                return builder;
            }

            // An existing InputAutomation registration means headless support was already added,
            // so a second call changes nothing.
            if (builder.IsRegistered<InputAutomation>())
            {
                return builder;
            }

            // Every activated LormezoConfig is forced isolated with the command console off, since
            // standard input is read by the automation console instead.
            builder.OnActivated((instance, type) =>
            {
                if (instance is LormezoConfig config)
                {
                    config.IsIsolated = true;
                    config.EnableCommandConsole = false;
                }
            });

            builder.AddSingleton<LormezoFrameClock>(static _ => new FixedStepFrameClock());
            builder.AddSingleton<IWindowFactory>(provider => new OffscreenWindowFactory(provider.GetRequiredService<LormezoFactory>()));
            builder.AddSingleton<InputAutomation>(provider => new InputAutomation(
                provider.GetRequiredService<WindowRegistry>(),
                provider.GetRequiredService<MouseService>(),
                provider.GetRequiredService<KeyboardService>(),
                provider.GetRequiredService<TextInputService>(),
                provider.GetRequiredService<GamepadService>(),
                provider.GetRequiredService<FrameClock>()));

            // An image writer registered earlier is kept; the SDL writer is only a fallback.
            if (!builder.IsRegistered<IImageWriter>())
            {
                builder.AddSingleton<IImageWriter>(static _ => new SdlImageWriter());
            }

            // Commands the app registers, and the frame timings the console reports, unless the app
            // brings its own.
            if (!builder.IsRegistered<AutomationCommandRegistry>())
            {
                builder.AddSingleton(static _ => new AutomationCommandRegistry());
            }

            if (!builder.IsRegistered<IFrameTimingRecorder>())
            {
                builder.AddSingleton<IFrameTimingRecorder>(static _ => new FrameTimingRecorder());
            }

            // The console reads commands from standard input and hands them to the interpreter,
            // which can drive input, capture window images and control the app.
            builder.AddSingleton(static provider => new InputAutomationConsole(
                new InputAutomationCommandInterpreter(
                    provider.GetRequiredService<InputAutomation>(),
                    provider.GetRequiredService<WindowRegistry>(),
                    provider.GetRequiredService<IImageWriter>(),
                    provider.GetRequiredService<AppControl>(),
                    provider.GetRequiredService<AutomationCommandRegistry>()),
                new StreamReader(Console.OpenStandardInput()),
                provider.GetRequiredService<AppControl>(),
                provider.GetRequiredService<IFrameTimingRecorder>()));

            // Its commands are the app's only events, taken once a frame before the updates.
            builder.AddAlias<IEventSource, InputAutomationConsole>();

            return builder;
        }
    }
}
