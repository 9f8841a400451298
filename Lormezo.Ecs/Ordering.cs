/*
 * Lets a system declare scheduling constraints by implementing generic marker interfaces: IBefore
 * forms name the systems it must run before, and IAfter forms name the systems it must run after,
 * from one to eight targets each. Each generic form supplies a default explicit body that turns
 * its type arguments into typed Before<T>() or After<T>() calls on an IOrderDescription, in
 * declaration order, so the implementing system writes no code. The describe members are internal,
 * so only this assembly can read the constraints. One class cannot combine two IBefore forms, or
 * two IAfter forms, without its own implementation, because both would supply a default for the
 * same member. One IBefore form and one IAfter form can be combined, because their members differ.
 */
namespace Lormezo.Ecs;

/// <summary>
/// Base interface for system-ordering declarations: names the systems a system runs after.
/// <see cref="IBefore"/> names the systems it runs before.
/// </summary>
public interface IAfter {
  /// <summary>
  /// Internal, so code outside this assembly cannot call it or implement it directly; a system gets
  /// it only through the default body of a generic IAfter form.
  /// </summary>
  internal void DescribeAfter(IOrderDescription description);
}

/// <summary>
/// Non-generic base through which every IBefore form is reached; its member is internal for the
/// same reason as DescribeAfter.
/// </summary>
public interface IBefore {
  internal void DescribeBefore(IOrderDescription description);
}

/// <summary>
/// Single-target form: the whole body is one Before&lt;T1&gt;() call.
/// </summary>
public interface IBefore<T1> : IBefore where T1 : class, ISystem {
  void IBefore.DescribeBefore(IOrderDescription description) => description.Before<T1>();
}

/// <summary>
/// Reports T1 then T2. Nothing here rejects repeated arguments, so IBefore&lt;A, A&gt; reports A
/// twice.
/// </summary>
public interface IBefore<T1, T2> : IBefore
  where T1 : class, ISystem
  where T2 : class, ISystem {
  void IBefore.DescribeBefore(IOrderDescription description) {
    description.Before<T1>();
    description.Before<T2>();
  }
}

public interface IBefore<T1, T2, T3> : IBefore
  where T1 : class, ISystem
  where T2 : class, ISystem
  where T3 : class, ISystem {
  void IBefore.DescribeBefore(IOrderDescription description) {
    description.Before<T1>();
    description.Before<T2>();
    description.Before<T3>();
  }
}

public interface IBefore<T1, T2, T3, T4> : IBefore
  where T1 : class, ISystem
  where T2 : class, ISystem
  where T3 : class, ISystem
  where T4 : class, ISystem {
  /// <summary>
  /// Four Before calls in type-argument order; the description sees T1 first and T4 last.
  /// </summary>
  void IBefore.DescribeBefore(IOrderDescription description) {
    description.Before<T1>();
    description.Before<T2>();
    description.Before<T3>();
    description.Before<T4>();
  }
}

public interface IBefore<T1, T2, T3, T4, T5> : IBefore
  where T1 : class, ISystem
  where T2 : class, ISystem
  where T3 : class, ISystem
  where T4 : class, ISystem
  where T5 : class, ISystem {
  void IBefore.DescribeBefore(IOrderDescription description) {
    description.Before<T1>();
    description.Before<T2>();
    description.Before<T3>();
    description.Before<T4>();
    description.Before<T5>();
  }
}

public interface IBefore<T1, T2, T3, T4, T5, T6> : IBefore
  where T1 : class, ISystem
  where T2 : class, ISystem
  where T3 : class, ISystem
  where T4 : class, ISystem
  where T5 : class, ISystem
  where T6 : class, ISystem {
  void IBefore.DescribeBefore(IOrderDescription description) {
    description.Before<T1>();
    description.Before<T2>();
    description.Before<T3>();
    description.Before<T4>();
    description.Before<T5>();
    description.Before<T6>();
  }
}

public interface IBefore<T1, T2, T3, T4, T5, T6, T7> : IBefore
  where T1 : class, ISystem
  where T2 : class, ISystem
  where T3 : class, ISystem
  where T4 : class, ISystem
  where T5 : class, ISystem
  where T6 : class, ISystem
  where T7 : class, ISystem {
  void IBefore.DescribeBefore(IOrderDescription description) {
    description.Before<T1>();
    description.Before<T2>();
    description.Before<T3>();
    description.Before<T4>();
    description.Before<T5>();
    description.Before<T6>();
    description.Before<T7>();
  }
}

public interface IBefore<T1, T2, T3, T4, T5, T6, T7, T8> : IBefore
  where T1 : class, ISystem
  where T2 : class, ISystem
  where T3 : class, ISystem
  where T4 : class, ISystem
  where T5 : class, ISystem
  where T6 : class, ISystem
  where T7 : class, ISystem
  where T8 : class, ISystem {
  /// <summary>
  /// Eight is the largest IBefore arity, giving eight Before calls in declaration order.
  /// </summary>
  void IBefore.DescribeBefore(IOrderDescription description) {
    description.Before<T1>();
    description.Before<T2>();
    description.Before<T3>();
    description.Before<T4>();
    description.Before<T5>();
    description.Before<T6>();
    description.Before<T7>();
    description.Before<T8>();
  }
}

/// <summary>
/// Single-target After form; the class and ISystem constraints mean a struct cannot be named as a
/// target, even if it implements ISystem.
/// </summary>
public interface IAfter<T1> : IAfter where T1 : class, ISystem {
  void IAfter.DescribeAfter(IOrderDescription description) => description.After<T1>();
}

/// <summary>
/// Arguments reach the description in declaration order, T1 first.
/// </summary>
public interface IAfter<T1, T2> : IAfter
  where T1 : class, ISystem
  where T2 : class, ISystem {
  void IAfter.DescribeAfter(IOrderDescription description) {
    description.After<T1>();
    description.After<T2>();
  }
}

public interface IAfter<T1, T2, T3> : IAfter
  where T1 : class, ISystem
  where T2 : class, ISystem
  where T3 : class, ISystem {
  void IAfter.DescribeAfter(IOrderDescription description) {
    description.After<T1>();
    description.After<T2>();
    description.After<T3>();
  }
}

public interface IAfter<T1, T2, T3, T4> : IAfter
  where T1 : class, ISystem
  where T2 : class, ISystem
  where T3 : class, ISystem
  where T4 : class, ISystem {
  void IAfter.DescribeAfter(IOrderDescription description) {
    description.After<T1>();
    description.After<T2>();
    description.After<T3>();
    description.After<T4>();
  }
}

public interface IAfter<T1, T2, T3, T4, T5> : IAfter
  where T1 : class, ISystem
  where T2 : class, ISystem
  where T3 : class, ISystem
  where T4 : class, ISystem
  where T5 : class, ISystem {
  /// <summary>
  /// Five After calls, one per type argument; the order is T1 to T5, matching the IBefore form of
  /// the same arity.
  /// </summary>
  void IAfter.DescribeAfter(IOrderDescription description) {
    description.After<T1>();
    description.After<T2>();
    description.After<T3>();
    description.After<T4>();
    description.After<T5>();
  }
}

public interface IAfter<T1, T2, T3, T4, T5, T6> : IAfter
  where T1 : class, ISystem
  where T2 : class, ISystem
  where T3 : class, ISystem
  where T4 : class, ISystem
  where T5 : class, ISystem
  where T6 : class, ISystem {
  void IAfter.DescribeAfter(IOrderDescription description) {
    description.After<T1>();
    description.After<T2>();
    description.After<T3>();
    description.After<T4>();
    description.After<T5>();
    description.After<T6>();
  }
}

public interface IAfter<T1, T2, T3, T4, T5, T6, T7> : IAfter
  where T1 : class, ISystem
  where T2 : class, ISystem
  where T3 : class, ISystem
  where T4 : class, ISystem
  where T5 : class, ISystem
  where T6 : class, ISystem
  where T7 : class, ISystem {
  void IAfter.DescribeAfter(IOrderDescription description) {
    description.After<T1>();
    description.After<T2>();
    description.After<T3>();
    description.After<T4>();
    description.After<T5>();
    description.After<T6>();
    description.After<T7>();
  }
}

public interface IAfter<T1, T2, T3, T4, T5, T6, T7, T8> : IAfter
  where T1 : class, ISystem
  where T2 : class, ISystem
  where T3 : class, ISystem
  where T4 : class, ISystem
  where T5 : class, ISystem
  where T6 : class, ISystem
  where T7 : class, ISystem
  where T8 : class, ISystem {
  /// <summary>
  /// Largest IAfter arity: eight After calls, one per type argument.
  /// </summary>
  void IAfter.DescribeAfter(IOrderDescription description) {
    description.After<T1>();
    description.After<T2>();
    description.After<T3>();
    description.After<T4>();
    description.After<T5>();
    description.After<T6>();
    description.After<T7>();
    description.After<T8>();
  }
}
