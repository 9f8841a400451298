namespace Lormezo;

/// <summary>
/// Makes the native objects an app runs on.
/// </summary>
public sealed class LormezoFactory
{
    /// <summary>
    /// The size of a window whose <see cref="WindowConfig"/> sets none.
    /// </summary>
    public static readonly Size<uint> DefaultSize = new(800, 600);
}
