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

/// <summary>
/// Implementing this makes each matched entity lack T1; the default body reports T1 without the
/// query writing any code.
/// </summary>
public interface IWithout<T1> : IWithout where T1 : struct {
  void IWithout.DescribeWithout(IFilterDescription description) => description.Without<T1>();
}

/// <summary>
/// Each type argument becomes one Without call, in declaration order; eight is the largest arity.
/// </summary>
public interface IWithout<T1, T2> : IWithout
  where T1 : struct
  where T2 : struct {
  void IWithout.DescribeWithout(IFilterDescription description) {
    description.Without<T1>();
    description.Without<T2>();
  }
}

public interface IWithout<T1, T2, T3> : IWithout
  where T1 : struct
  where T2 : struct
  where T3 : struct {
  void IWithout.DescribeWithout(IFilterDescription description) {
    description.Without<T1>();
    description.Without<T2>();
    description.Without<T3>();
  }
}

public interface IWithout<T1, T2, T3, T4> : IWithout
  where T1 : struct
  where T2 : struct
  where T3 : struct
  where T4 : struct {
  void IWithout.DescribeWithout(IFilterDescription description) {
    description.Without<T1>();
    description.Without<T2>();
    description.Without<T3>();
    description.Without<T4>();
  }
}

public interface IWithout<T1, T2, T3, T4, T5> : IWithout
  where T1 : struct
  where T2 : struct
  where T3 : struct
  where T4 : struct
  where T5 : struct {
  void IWithout.DescribeWithout(IFilterDescription description) {
    description.Without<T1>();
    description.Without<T2>();
    description.Without<T3>();
    description.Without<T4>();
    description.Without<T5>();
  }
}

public interface IWithout<T1, T2, T3, T4, T5, T6> : IWithout
  where T1 : struct
  where T2 : struct
  where T3 : struct
  where T4 : struct
  where T5 : struct
  where T6 : struct {
  void IWithout.DescribeWithout(IFilterDescription description) {
    description.Without<T1>();
    description.Without<T2>();
    description.Without<T3>();
    description.Without<T4>();
    description.Without<T5>();
    description.Without<T6>();
  }
}

public interface IWithout<T1, T2, T3, T4, T5, T6, T7> : IWithout
  where T1 : struct
  where T2 : struct
  where T3 : struct
  where T4 : struct
  where T5 : struct
  where T6 : struct
  where T7 : struct {
  void IWithout.DescribeWithout(IFilterDescription description) {
    description.Without<T1>();
    description.Without<T2>();
    description.Without<T3>();
    description.Without<T4>();
    description.Without<T5>();
    description.Without<T6>();
    description.Without<T7>();
  }
}

public interface IWithout<T1, T2, T3, T4, T5, T6, T7, T8> : IWithout
  where T1 : struct
  where T2 : struct
  where T3 : struct
  where T4 : struct
  where T5 : struct
  where T6 : struct
  where T7 : struct
  where T8 : struct {
  void IWithout.DescribeWithout(IFilterDescription description) {
    description.Without<T1>();
    description.Without<T2>();
    description.Without<T3>();
    description.Without<T4>();
    description.Without<T5>();
    description.Without<T6>();
    description.Without<T7>();
    description.Without<T8>();
  }
}
