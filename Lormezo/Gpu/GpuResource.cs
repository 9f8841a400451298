using XdlSharp;

namespace Lormezo.Gpu;

/// <summary>
/// A GPU object behind a native handle, released once, through the device that made it, on the first
/// <see cref="Dispose"/>.
/// </summary>
public abstract class GpuResource<T> : IDisposable where T : unmanaged
{
    private readonly Action<Pointer<T>>? _release;

    /// <param name="pointer">The native handle.</param>
    /// <param name="release">
    /// The device's release for the handle, or <see langword="null"/> where something else owns it.
    /// </param>
    private protected GpuResource(Pointer<T> pointer, Action<Pointer<T>>? release)
    {
        Pointer = pointer;
        _release = release;
    }

    /// <summary>
    /// Gets the native handle; the null pointer once disposed.
    /// </summary>
    internal Pointer<T> Pointer { get; private set; }

    internal bool IsDisposed => Pointer.IsNull;

    public void Dispose()
    {
        var pointer = Pointer;

        if (pointer.IsNull)
        {
            return;
        }

        Pointer = default;
        _release?.Invoke(pointer);
    }
}
