namespace Lormezo.Ecs;

/// <summary>
/// Marker for a query filter whose component must be present on each matched entity.
/// <see cref="DescribeWith"/> reports that component type as a typed <c>With&lt;T&gt;()</c> call.
/// </summary>
public interface IWith {
  /// <summary>
  /// Internal, so the filter's component type is declared through the type and read only by the
  /// engine.
  /// </summary>
  internal void DescribeWith(IFilterDescription description);
}
