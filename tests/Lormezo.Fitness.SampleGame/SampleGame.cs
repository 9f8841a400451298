// A small game that breaks each of the nine Orange checks once; built with MENDED (the
// Lormezo.Fitness.SampleGame.Mended project) it breaks none. Its systems are registered through the generator
// but never run.
#pragma warning disable CS9113 // The constructors' parameters are read by reflection only.

using Lormezo;
using Lormezo.Ecs;
using Lormezo.Messages;
using Lormezo.RenderOrchestration;
using Lormezo.Ui;
using Sample.Components;
using Sample.Messages;
using Sample.Rules;
using Sample.WorldAccess;

namespace Sample.Vocabulary
{
    public enum Suit { Hearts, Spades }

    public static class Limits
    {
        public const int Players = 4;
    }

#if MENDED
    public readonly record struct Card(Suit Suit, int Rank);
#else
    public record struct Card(Suit Suit, int Rank);
#endif
}

namespace Sample.Components
{
    public record struct Position(int X, int Y);

    public record struct Velocity(int X, int Y);

#if MENDED
    public record struct Trail(int Length);
#else
    public record struct Trail(int[] Points);
#endif
}

namespace Sample.Messages
{
    public readonly record struct Scored(int Points);
}

namespace Sample.Rules
{
    public sealed class Settings
    {
        public int Volume { get; set; }

        // Constant data, which the compiler keeps in a type of its own outside any namespace.
        public static ReadOnlySpan<byte> Steps => [0, 25, 50, 75, 100];
    }
}

#if MENDED
namespace Sample.Rules
#else
namespace Sample.Helpers
#endif
{
    public sealed class Dice;
}

namespace Sample.WorldAccess
{
    public sealed class Movers : Query<Span<Position>, ReadOnlySpan<Velocity>>;

    public sealed class Scoring : Query<ReadOnlySpan<Position>, Optional<ReadOnlySpan<Trail>>>;
}

namespace Sample.Systems
{
    using Sample.Ui;

    public sealed class MoveSystem(Movers movers) : ISystem
    {
        public void Update() { }
    }

#if MENDED
    public sealed class ScoreSystem(Scoring scoring, ScoreViewModel model) : ISystem, IAfter<MoveSystem>
#else
    public sealed class ScoreSystem(Scoring scoring, ScoreViewModel model) : ISystem
#endif
    {
        public void Update() { }
    }
}

namespace Sample
{
    using Lormezo.DependencyInjection;
    using Sample.Systems;

    public static class SampleGame
    {
        public static void AddSystems(ServiceCollection services)
        {
            services.AddSystem<MoveSystem>();
            services.AddSystem<ScoreSystem>();
        }
    }
}

namespace Sample.Ui
{
    public sealed class ScoreViewModel : IUiViewModel
    {
        public int Points { get; set; }
    }

#if MENDED
    public sealed class ScoreView(ScoreViewModel model) : UiView;
#else
    public sealed class ScoreView(ScoreViewModel model, MessageReader<Scored> scored) : UiView;
#endif
}

namespace Sample.Rendering
{
    using Sample.Ui;

    public readonly record struct BoardLayout(int Columns);

#if MENDED
    public sealed class BoardRenderer(Scoring scoring) : IRenderer<BoardLayout>;

    public sealed class HudUpdater(Scoring scoring) : IUpdatable
#else
    public sealed class BoardRenderer(MessageReader<Scored> scored) : IRenderer<BoardLayout>;

    public sealed class HudUpdater(Movers movers, ScoreViewModel model) : IUpdatable
#endif
    {
        public void Update() { }
    }
}

namespace Sample.Audio
{
#if MENDED
    public sealed class AudioUpdater(ReadOnlyUnique<Settings> settings) : IUpdatable
#else
    public sealed class AudioUpdater(Unique<Settings> settings) : IUpdatable
#endif
    {
        public void Update() { }
    }
}
