namespace Lormezo.Testing;

/// <summary>
/// The headless platform settings: a fixed theme and no preferred locales.
/// </summary>
internal sealed class StubPlatformSettings : IPlatformSettings
{
	/// <summary>
	/// Fixed so theme-dependent output is the same on every run; the change event never fires, so
	/// add and remove keep nothing.
	/// </summary>
	public SystemTheme Theme => SystemTheme.Light;

	public event SystemThemeChangedHandler? ThemeChanged
	{
		add { }
		remove { }
	}

	public IReadOnlyList<Locale> GetPreferredLocales() => Array.Empty<Locale>();

	public event PreferredLocalesChangedHandler? PreferredLocalesChanged
	{
		add { }
		remove { }
	}
}
