namespace Lormezo.DependencyInjection;

/// <summary>
/// Resolves the services of a built <see cref="ServiceCollection"/>, and disposes the singletons it made.
/// </summary>
public sealed class ServiceProvider : IDisposable
{
    private readonly Dictionary<Type, ServiceRegistration> _registrations;
    private readonly Action<object, Type>[] _activationCallbacks;
    private readonly Dictionary<Type, object> _singletons = [];
    private readonly List<IDisposable> _made = [];

    internal ServiceProvider(Dictionary<Type, ServiceRegistration> registrations, Action<object, Type>[] activationCallbacks)
    {
        _registrations = registrations;
        _activationCallbacks = activationCallbacks;
    }

    public T GetRequiredService<T>() => (T)GetRequiredService(typeof(T));

    public T? GetService<T>() => IsRegistered(typeof(T)) ? GetRequiredService<T>() : default;

    /// <summary>
    /// The service registered as <typeparamref name="T"/>, if any.
    /// </summary>
    public IEnumerable<T> GetServices<T>() => IsRegistered(typeof(T)) ? [GetRequiredService<T>()] : [];

    internal bool IsRegistered(Type type) => _registrations.ContainsKey(type);

    internal object GetRequiredService(Type type)
    {
        if (!_registrations.TryGetValue(type, out var registration))
        {
            throw new InvalidOperationException($"No service of type {type} is registered.");
        }

        if (registration.AliasTarget is { } target)
        {
            return GetRequiredService(target);
        }

        if (registration.Lifetime == ServiceLifetime.Transient)
        {
            return Activate(registration.Factory!(this), type);
        }

        if (!_singletons.TryGetValue(type, out var instance))
        {
            instance = Activate(registration.Instance ?? registration.Factory!(this), type);
            _singletons[type] = instance;

            if (registration.Instance is null && instance is IDisposable disposable)
            {
                _made.Add(disposable);
            }
        }

        return instance;
    }

    internal void ActivateSingletons()
    {
        foreach (var (type, registration) in _registrations)
        {
            if (registration is { Lifetime: ServiceLifetime.Singleton, AliasTarget: null })
            {
                GetRequiredService(type);
            }
        }
    }

    /// <summary>
    /// Disposes the singletons made by a factory or constructor, the last made first, so each goes
    /// before what it was made from; instances registered as they are belong to their caller.
    /// </summary>
    public void Dispose()
    {
        for (var i = _made.Count - 1; i >= 0; i--)
        {
            _made[i].Dispose();
        }

        _made.Clear();
    }

    private object Activate(object instance, Type type)
    {
        foreach (var callback in _activationCallbacks)
        {
            callback(instance, type);
        }

        return instance;
    }
}
