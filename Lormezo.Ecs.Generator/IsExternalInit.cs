namespace System.Runtime.CompilerServices;

/// <summary>
/// Lets netstandard2.0 compile the record structs' init accessors.
/// </summary>
internal static class IsExternalInit;
