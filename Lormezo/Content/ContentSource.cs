namespace Lormezo.Content;

/// <summary>
/// Opens the app's content files by path, relative to the app's base directory.
/// </summary>
public sealed class ContentSource
{
    public Stream OpenStream(ReadOnlySpan<char> path) =>
        File.OpenRead(Path.Combine(AppContext.BaseDirectory, path.ToString()));
}
