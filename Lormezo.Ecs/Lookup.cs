/*
 * Shared helpers for component lookups: one throws when a lookup is used outside its system's
 * update, and one tests an archetype's component set.
 */
namespace Lormezo.Ecs;

using System.Diagnostics.CodeAnalysis;

/// <summary>
/// What every component lookup shares.
/// </summary>
internal static class Lookup {
  [DoesNotReturn]
  public static World ThrowOutsideUpdate () {
    throw new InvalidOperationException("A system uses its lookups only during its Update.");
  }

  /// <summary>
  /// True for a tag too, because the id is found in the set even though a tag has no column.
  /// </summary>
  public static bool Has<T> (Archetype archetype) where T : struct {
    return archetype.GetColumnIndex(StaticTypeIdMap<ComponentTypes, T>.Id) != -1;
  }
}
