namespace Lormezo.Fitness;

/// <summary>
/// A namespace admitted beside the named ones, with why none of them fits.
/// </summary>
public sealed record ExtraNamespace(string Namespace, string Justification);
