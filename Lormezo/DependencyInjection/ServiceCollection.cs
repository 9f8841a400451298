using System.Reflection;

namespace Lormezo.DependencyInjection;

/// <summary>
/// The services an app is composed of, keyed by the type they are requested as. A later registration
/// of a type replaces an earlier one.
/// </summary>
public class ServiceCollection
{
    internal readonly Dictionary<Type, ServiceRegistration> Registrations = [];
    internal readonly List<Action<object, Type>> ActivationCallbacks = [];

    /// <summary>
    /// Registers one instance of <typeparamref name="T"/>, made by <paramref name="factory"/>.
    /// </summary>
    public void AddSingleton<T>(Func<ServiceProvider, T> factory) =>
        Registrations[typeof(T)] = new(ServiceLifetime.Singleton, provider => factory(provider)!, null, null);

    /// <summary>
    /// Registers <paramref name="instance"/> as the one <typeparamref name="T"/>.
    /// </summary>
    public void AddSingleton<T>(T instance) =>
        Registrations[typeof(T)] = new(ServiceLifetime.Singleton, null, instance, null);

    /// <summary>
    /// Registers one instance of <typeparamref name="T"/>, built through its public constructor.
    /// </summary>
    public void AddSingleton<T>() where T : class => AddSingleton<T, T>();

    /// <summary>
    /// Registers one <typeparamref name="TImplementation"/>, built through its public constructor, as
    /// <typeparamref name="TService"/>.
    /// </summary>
    public void AddSingleton<TService, TImplementation>() where TImplementation : class, TService =>
        Registrations[typeof(TService)] = new(ServiceLifetime.Singleton, provider => Construct(typeof(TImplementation), provider), null, null);

    /// <summary>
    /// Registers <typeparamref name="T"/> as made anew by <paramref name="factory"/> on every request.
    /// </summary>
    public void AddTransient<T>(Func<ServiceProvider, T> factory) =>
        Registrations[typeof(T)] = new(ServiceLifetime.Transient, provider => factory(provider)!, null, null);

    /// <summary>
    /// Makes <typeparamref name="TAlias"/> resolve to the same service as <typeparamref name="TTarget"/>.
    /// </summary>
    public void AddAlias<TAlias, TTarget>() where TTarget : TAlias =>
        Registrations[typeof(TAlias)] = new(ServiceLifetime.Singleton, null, null, typeof(TTarget));

    /// <summary>
    /// Calls <paramref name="callback"/> with every service instance the provider activates and the
    /// type it is registered as.
    /// </summary>
    public void OnActivated(Action<object, Type> callback) => ActivationCallbacks.Add(callback);

    public bool IsRegistered<T>() => Registrations.ContainsKey(typeof(T));

    /// <summary>
    /// Builds the provider, creating every singleton once, in registration order.
    /// </summary>
    public ServiceProvider BuildServiceProvider()
    {
        var provider = new ServiceProvider(new(Registrations), [.. ActivationCallbacks]);
        provider.ActivateSingletons();
        return provider;
    }

    private static object Construct(Type type, ServiceProvider provider)
    {
        var constructor = type.GetConstructors().MaxBy(constructor => constructor.GetParameters().Length)
            ?? throw new InvalidOperationException($"{type} has no public constructor to build it through.");
        var arguments = constructor.GetParameters().Select(parameter => Resolve(parameter, provider)).ToArray();
        return constructor.Invoke(arguments);
    }

    private static object? Resolve(ParameterInfo parameter, ServiceProvider provider)
    {
        if (provider.IsRegistered(parameter.ParameterType) || !parameter.HasDefaultValue)
        {
            return provider.GetRequiredService(parameter.ParameterType);
        }

        return parameter.DefaultValue;
    }
}

internal enum ServiceLifetime
{
    Singleton,
    Transient,
}

internal sealed record ServiceRegistration(
    ServiceLifetime Lifetime,
    Func<ServiceProvider, object>? Factory,
    object? Instance,
    Type? AliasTarget);
