using Lormezo.DependencyInjection;

namespace Lormezo.Core.Updates;

/// <summary>
/// Runs every activated <see cref="IUpdatable"/> once a frame, by <see cref="IUpdatable.UpdateOrder"/>;
/// equal orders run in activation order.
/// </summary>
public sealed class UpdateRunner
{
    private readonly List<IUpdatable> _updatables = [];

    /// <summary>
    /// Registers the runner, which picks up each updatable as the container activates it. Calling this
    /// more than once registers it once.
    /// </summary>
    public static void AddTo(ServiceCollection services)
    {
        if (services.IsRegistered<UpdateRunner>())
        {
            return;
        }

        var runner = new UpdateRunner();
        services.AddSingleton(runner);
        services.OnActivated((instance, _) =>
        {
            if (instance is IUpdatable updatable && !runner._updatables.Contains(updatable))
            {
                runner.Add(updatable);
            }
        });
    }

    /// <summary>
    /// Runs each updatable once, in order.
    /// </summary>
    public void Update()
    {
        foreach (var updatable in _updatables.ToArray())
        {
            updatable.Update();
        }
    }

    private void Add(IUpdatable updatable)
    {
        // After every updatable of the same or a lower order, so ties keep activation order.
        var index = _updatables.FindLastIndex(other => other.UpdateOrder <= updatable.UpdateOrder) + 1;
        _updatables.Insert(index, updatable);
    }
}
