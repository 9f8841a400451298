using Lormezo.Core.Updates;
using Lormezo.DependencyInjection;

namespace Lormezo.Ecs;

/// <summary>
/// Joins the ECS to a service collection: its world, the scheduler that runs its systems in the
/// frame's updates, its uniques, queries and systems.
/// </summary>
public static class EcsServiceCollectionExtensions
{
    /// <summary>
    /// Adds one <see cref="World"/> and the <see cref="SystemScheduler"/> that the frame's updates
    /// run.
    /// </summary>
    public static void AddEcs(this ServiceCollection services)
    {
        UpdateRunner.AddTo(services);
        services.AddSingleton(_ => new World());
        services.AddSingleton(provider => new SystemScheduler(provider.GetRequiredService<World>()));
    }

    /// <summary>
    /// Adds data to the world by its type, for systems to read through <see cref="Unique{T}"/>.
    /// </summary>
    public static void AddUnique<T>(this ServiceCollection services, T unique) where T : class =>
        services.OnActivated((instance, _) => (instance as World)?.AddUnique(unique));

    /// <summary>
    /// Adds data to the world by its type and a read-only view of it, which systems read through
    /// <see cref="ReadOnlyUnique{TReadOnly}"/>.
    /// </summary>
    public static void AddUnique<T, TReadOnly>(this ServiceCollection services, T unique)
        where T : class, TReadOnly where TReadOnly : class =>
        services.OnActivated((instance, _) => (instance as World)?.AddUnique<T, TReadOnly>(unique));

    /// <summary>
    /// Adds a query for code outside systems.
    /// </summary>
    public static void AddQuery<TQuery>(this ServiceCollection services) where TQuery : Query, new() =>
        services.AddSingleton(provider => provider.GetRequiredService<World>().Query<TQuery>());

    /// <summary>
    /// Adds a system that the <see cref="SystemScheduler"/> runs, with the queries, writers and
    /// services its constructor takes. The Lormezo.Ecs generator replaces each call.
    /// </summary>
    public static void AddSystem<TSystem>(this ServiceCollection services) where TSystem : class, ISystem =>
        throw new InvalidOperationException(
            $"AddSystem<{typeof(TSystem).Name}>() was not intercepted. Reference the Lormezo.Ecs " +
            "generator as an analyzer; it replaces each call.");
}
