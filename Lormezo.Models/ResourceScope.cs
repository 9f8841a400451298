using System.Collections.Immutable;
using System.Runtime.InteropServices;

namespace Lormezo.Models;

/// <summary>
/// Keeps track of the resources created while building a <see cref="Model"/>. If the build fails
/// before the resources are handed over to the document, disposing the scope disposes them in reverse
/// order.
/// </summary>
internal sealed class ResourceScope : IDisposable
{
    private readonly List<IDisposable> _resources = [];
    private bool _released;

    /// <summary>
    /// Resources are kept in the order they are added, so disposal in reverse tears down later
    /// resources before the earlier ones they may depend on.
    /// </summary>
    public T Add<T>(T resource)
        where T : IDisposable
    {
        _resources.Add(resource);
        return resource;
    }

    /// <summary>
    /// Hands the resources to their owner. Disposing the scope afterwards doesn't dispose the resources.
    /// </summary>
    public ImmutableArray<IDisposable> Release()
    {
        _released = true;
        return ImmutableCollectionsMarshal.AsImmutableArray(_resources.ToArray());
    }

    public void Dispose()
    {
        // The flag makes a second Dispose a no-op and stops disposal once Release has handed the
        // resources over.
        if (!_released)
        {
            _released = true;
            DisposeInReverse(_resources);
        }
    }

    public static void DisposeInReverse(IReadOnlyList<IDisposable> resources)
    {
        for (int i = resources.Count - 1; i >= 0; i--)
        {
            resources[i].Dispose();
        }
    }
}
