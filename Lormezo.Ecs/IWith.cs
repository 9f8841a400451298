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

/// <summary>
/// Implementing this makes each matched entity have T1; the default body reports T1 without the
/// query or spawner writing any code.
/// </summary>
public interface IWith<T1> : IWith where T1 : struct {
  void IWith.DescribeWith(IFilterDescription description) => description.With<T1>();
}

/// <summary>
/// Each type argument becomes one With call, in declaration order; eight is the largest arity.
/// </summary>
public interface IWith<T1, T2> : IWith
  where T1 : struct
  where T2 : struct {
  void IWith.DescribeWith(IFilterDescription description) {
    description.With<T1>();
    description.With<T2>();
  }
}

public interface IWith<T1, T2, T3> : IWith
  where T1 : struct
  where T2 : struct
  where T3 : struct {
  void IWith.DescribeWith(IFilterDescription description) {
    description.With<T1>();
    description.With<T2>();
    description.With<T3>();
  }
}

public interface IWith<T1, T2, T3, T4> : IWith
  where T1 : struct
  where T2 : struct
  where T3 : struct
  where T4 : struct {
  void IWith.DescribeWith(IFilterDescription description) {
    description.With<T1>();
    description.With<T2>();
    description.With<T3>();
    description.With<T4>();
  }
}

public interface IWith<T1, T2, T3, T4, T5> : IWith
  where T1 : struct
  where T2 : struct
  where T3 : struct
  where T4 : struct
  where T5 : struct {
  void IWith.DescribeWith(IFilterDescription description) {
    description.With<T1>();
    description.With<T2>();
    description.With<T3>();
    description.With<T4>();
    description.With<T5>();
  }
}

public interface IWith<T1, T2, T3, T4, T5, T6> : IWith
  where T1 : struct
  where T2 : struct
  where T3 : struct
  where T4 : struct
  where T5 : struct
  where T6 : struct {
  void IWith.DescribeWith(IFilterDescription description) {
    description.With<T1>();
    description.With<T2>();
    description.With<T3>();
    description.With<T4>();
    description.With<T5>();
    description.With<T6>();
  }
}

public interface IWith<T1, T2, T3, T4, T5, T6, T7> : IWith
  where T1 : struct
  where T2 : struct
  where T3 : struct
  where T4 : struct
  where T5 : struct
  where T6 : struct
  where T7 : struct {
  void IWith.DescribeWith(IFilterDescription description) {
    description.With<T1>();
    description.With<T2>();
    description.With<T3>();
    description.With<T4>();
    description.With<T5>();
    description.With<T6>();
    description.With<T7>();
  }
}

public interface IWith<T1, T2, T3, T4, T5, T6, T7, T8> : IWith
  where T1 : struct
  where T2 : struct
  where T3 : struct
  where T4 : struct
  where T5 : struct
  where T6 : struct
  where T7 : struct
  where T8 : struct {
  void IWith.DescribeWith(IFilterDescription description) {
    description.With<T1>();
    description.With<T2>();
    description.With<T3>();
    description.With<T4>();
    description.With<T5>();
    description.With<T6>();
    description.With<T7>();
    description.With<T8>();
  }
}
