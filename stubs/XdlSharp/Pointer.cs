// Stand-in for the SDL3 binding XdlSharp: only the members Lormezo uses.
namespace XdlSharp;

/// <summary>
/// A typed native pointer to an SDL object; <c>default</c> is the null pointer.
/// </summary>
public readonly unsafe struct Pointer<T> where T : unmanaged
{
    private readonly T* _value;

    private Pointer(T* value) => _value = value;

    /// <summary>
    /// Gets a value indicating whether this is the null pointer.
    /// </summary>
    public bool IsNull => _value == null;

    public static implicit operator Pointer<T>(T* value) => new(value);

    /// <summary>
    /// Gets the pointer as SDL3-CS types the same object.
    /// </summary>
    internal TSdl* As<TSdl>() where TSdl : unmanaged => (TSdl*)_value;

    public static implicit operator nint(Pointer<T> pointer) => (nint)pointer._value;
}
