namespace Lormezo.Ecs;

/// <summary>
/// Marker for a query filter whose component must be absent from each matched entity.
/// As with <see cref="IWith"/>, <see cref="DescribeWithout"/> reports that component type.
/// </summary>
public interface IWithout {
  /// <summary>
  /// Internal like DescribeWith; the engine learns the excluded component type through this call
  /// alone.
  /// </summary>
  internal void DescribeWithout(IFilterDescription description);
}
