namespace Lormezo.Testing
{
    /// <summary>Simulates an <see cref="IDisplayService" />.</summary>
    internal sealed class StubDisplayService : IDisplayService
    {
        /// <inheritdoc />
        public Display GetPrimaryDisplay() => Display;
        /// <inheritdoc />
        public IReadOnlyList<Display> GetDisplays() => [Display];
        /// <summary>The stubbed display.</summary>
        internal static readonly Display Display = new(new DisplayId((XdlSharp.SDL_DisplayID)1), new Rectangle(0, 0, 1024, 768), new Rectangle(0, 0, 1024, 768), 1f, 1f);
    }
}
