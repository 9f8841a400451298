namespace Lormezo;

/// <summary>
/// An error Lormezo reports about how it is used or set up.
/// </summary>
public class LormezoException(string message) : Exception(message);
