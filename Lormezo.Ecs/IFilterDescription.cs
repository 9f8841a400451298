namespace Lormezo.Ecs;

/// <summary>
/// Receives a query filter's declared <c>With</c> and <c>Without</c> types; handed as the
/// parameter of <see cref="IWith.DescribeWith"/> and <see cref="IWithout.DescribeWithout"/>.
/// </summary>
internal interface IFilterDescription {
  /// <summary>
  /// Filter types are limited to structs, the same constraint every component type carries here.
  /// </summary>
  void With<T>() where T : struct;
  void Without<T>() where T : struct;
}

/// <summary>
/// Receives the systems a system declares it runs after or before; handed as the parameter
/// of <see cref="IAfter.DescribeAfter"/> and <see cref="IBefore.DescribeBefore"/>.
/// </summary>
internal interface IOrderDescription {
  /// <summary>
  /// Constrained to class types that implement ISystem, matching the type arguments of the IAfter
  /// and IBefore interfaces.
  /// </summary>
  void After<T>() where T : class, ISystem;
  void Before<T>() where T : class, ISystem;
}
