namespace Lormezo;

/// <summary>
/// An error Lormezo reports about how it is used or set up.
/// </summary>
public class LormezoException(string message) : Exception(message);

/// <summary>
/// An error Lormezo reports when the platform beneath it, such as SDL or the GPU driver, cannot start
/// what the app needs.
/// </summary>
public class LormezoInitializationException(string message) : LormezoException(message);
