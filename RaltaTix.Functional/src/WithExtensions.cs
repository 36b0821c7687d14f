/*
 * Sets members through Cloner rather than by direct assignment, in one of two ways: a
 * caller-supplied action runs on the object returned by Cloner<T>.Clone, or a property path
 * written as a lambda such as x => x.A.B is given a new value. For a path, the private With walks
 * the member chain from the lambda's parameter inward, reading each intermediate value through its
 * getter. It then works back outward, calling Cloner's Clone(input, name, value) for each level
 * with the result produced one level deeper. The Option, Result and Choice overloads only wrap the
 * supplied value and forward to the general member-expression overload.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq.Expressions;
using System.Reflection;

namespace RaltaTix.Functional
{
  public static class WithExtensions
  {
    /// <summary>
    /// Holds one compiled delegate per runtime type that calls that type's Cloner Clone(input,
    /// name, value), so reflection and compilation happen once per type. GetOrAdd may still run the
    /// factory more than once when threads race.
    /// </summary>
    private static readonly ConcurrentDictionary<Type, Func<object, string, object, object>> _GenericCloners = new ConcurrentDictionary<Type, Func<object, string, object, object>>();

    /// <summary>
    /// A null action throws before Clone is called. The action receives the Clone result, and that
    /// result is what gets returned.
    /// </summary>
    public static T With<T>(this T input, Action<T> action)
    {
      if (action == null)
        throw new ArgumentNullException(nameof(action));
      var result = Cloner<T>.Clone(input);
      action(result);
      return result;
    }

    /// <summary>
    /// Only a member-access body is accepted, such as x =&gt; x.Address.City. A body like x =&gt;
    /// x.Count + 1, or one wrapped in a boxing conversion, has a different expression type and
    /// leads to the ArgumentException below. TProp2 allows a more derived value for a member of
    /// type TProp.
    /// </summary>
    public static T With<T, TProp, TProp2>(this T input, Expression<Func<T, TProp>> property, TProp2 value)
      where TProp2 : TProp
    {
      if (property == null)
        throw new ArgumentNullException(nameof(property));
      if (property.Body is MemberExpression me)
        return (T)With(input, me, value);
      throw new ArgumentException($"With expects a MemberExpression. The provided expression was a {property.Body.GetType().Name}.", nameof(property));
    }

    /// <summary>
    /// The raw value goes through Prelude.Optional and is forwarded with both type arguments fixed
    /// to Option&lt;TProp&gt;, so the member receives an Option.
    /// </summary>
    public static T With<T, TProp>(this T input, Expression<Func<T, Option<TProp>>> property, TProp value) => With<T, Option<TProp>, Option<TProp>>(input, property, Prelude.Optional(value));

    /// <summary>
    /// OptionNone acts only as a selector here: its value is ignored and the member is set to
    /// Option&lt;TProp&gt;.None.
    /// </summary>
    public static T With<T, TProp>(this T input, Expression<Func<T, Option<TProp>>> property, OptionNone value) => With<T, Option<TProp>, Option<TProp>>(input, property, Option<TProp>.None);

    /// <summary>
    /// The value goes through Result.From, while an Exception argument binds to the next overload
    /// and reaches the Result&lt;TProp&gt; constructor instead.
    /// </summary>
    public static T With<T, TProp>(this T input, Expression<Func<T, Result<TProp>>> property, TProp value) => With<T, Result<TProp>, Result<TProp>>(input, property, Result.From(value));

    public static T With<T, TProp>(this T input, Expression<Func<T, Result<TProp>>> property, Exception value) => With<T, Result<TProp>, Result<TProp>>(input, property, new Result<TProp>(value));

    /// <summary>
    /// The static type of value picks the Choice case through the matching Choice.From. If two type
    /// arguments are the same type, the call is ambiguous and does not compile.
    /// </summary>
    public static T With<T, T1, T2>(this T input, Expression<Func<T, Choice<T1, T2>>> property, T1 value) => With<T, Choice<T1, T2>, Choice<T1, T2>>(input, property, Choice.From<T1, T2>(value));

    public static T With<T, T1, T2>(this T input, Expression<Func<T, Choice<T1, T2>>> property, T2 value) => With<T, Choice<T1, T2>, Choice<T1, T2>>(input, property, Choice.From<T1, T2>(value));

    public static T With<T, T1, T2, T3>(this T input, Expression<Func<T, Choice<T1, T2, T3>>> property, T1 value) => With<T, Choice<T1, T2, T3>, Choice<T1, T2, T3>>(input, property, Choice.From<T1, T2, T3>(value));

    public static T With<T, T1, T2, T3>(this T input, Expression<Func<T, Choice<T1, T2, T3>>> property, T2 value) => With<T, Choice<T1, T2, T3>, Choice<T1, T2, T3>>(input, property, Choice.From<T1, T2, T3>(value));

    public static T With<T, T1, T2, T3>(this T input, Expression<Func<T, Choice<T1, T2, T3>>> property, T3 value) => With<T, Choice<T1, T2, T3>, Choice<T1, T2, T3>>(input, property, Choice.From<T1, T2, T3>(value));

    public static T With<T, T1, T2, T3, T4>(this T input, Expression<Func<T, Choice<T1, T2, T3, T4>>> property, T1 value) => With<T, Choice<T1, T2, T3, T4>, Choice<T1, T2, T3, T4>>(input, property, Choice.From<T1, T2, T3, T4>(value));

    public static T With<T, T1, T2, T3, T4>(this T input, Expression<Func<T, Choice<T1, T2, T3, T4>>> property, T2 value) => With<T, Choice<T1, T2, T3, T4>, Choice<T1, T2, T3, T4>>(input, property, Choice.From<T1, T2, T3, T4>(value));

    public static T With<T, T1, T2, T3, T4>(this T input, Expression<Func<T, Choice<T1, T2, T3, T4>>> property, T3 value) => With<T, Choice<T1, T2, T3, T4>, Choice<T1, T2, T3, T4>>(input, property, Choice.From<T1, T2, T3, T4>(value));

    public static T With<T, T1, T2, T3, T4>(this T input, Expression<Func<T, Choice<T1, T2, T3, T4>>> property, T4 value) => With<T, Choice<T1, T2, T3, T4>, Choice<T1, T2, T3, T4>>(input, property, Choice.From<T1, T2, T3, T4>(value));

    public static T With<T, T1, T2, T3, T4, T5>(this T input, Expression<Func<T, Choice<T1, T2, T3, T4, T5>>> property, T1 value) => With<T, Choice<T1, T2, T3, T4, T5>, Choice<T1, T2, T3, T4, T5>>(input, property, Choice.From<T1, T2, T3, T4, T5>(value));

    public static T With<T, T1, T2, T3, T4, T5>(this T input, Expression<Func<T, Choice<T1, T2, T3, T4, T5>>> property, T2 value) => With<T, Choice<T1, T2, T3, T4, T5>, Choice<T1, T2, T3, T4, T5>>(input, property, Choice.From<T1, T2, T3, T4, T5>(value));

    public static T With<T, T1, T2, T3, T4, T5>(this T input, Expression<Func<T, Choice<T1, T2, T3, T4, T5>>> property, T3 value) => With<T, Choice<T1, T2, T3, T4, T5>, Choice<T1, T2, T3, T4, T5>>(input, property, Choice.From<T1, T2, T3, T4, T5>(value));

    public static T With<T, T1, T2, T3, T4, T5>(this T input, Expression<Func<T, Choice<T1, T2, T3, T4, T5>>> property, T4 value) => With<T, Choice<T1, T2, T3, T4, T5>, Choice<T1, T2, T3, T4, T5>>(input, property, Choice.From<T1, T2, T3, T4, T5>(value));

    public static T With<T, T1, T2, T3, T4, T5>(this T input, Expression<Func<T, Choice<T1, T2, T3, T4, T5>>> property, T5 value) => With<T, Choice<T1, T2, T3, T4, T5>, Choice<T1, T2, T3, T4, T5>>(input, property, Choice.From<T1, T2, T3, T4, T5>(value));

    public static T With<T, T1, T2, T3, T4, T5, T6>(this T input, Expression<Func<T, Choice<T1, T2, T3, T4, T5, T6>>> property, T1 value) => With<T, Choice<T1, T2, T3, T4, T5, T6>, Choice<T1, T2, T3, T4, T5, T6>>(input, property, Choice.From<T1, T2, T3, T4, T5, T6>(value));

    public static T With<T, T1, T2, T3, T4, T5, T6>(this T input, Expression<Func<T, Choice<T1, T2, T3, T4, T5, T6>>> property, T2 value) => With<T, Choice<T1, T2, T3, T4, T5, T6>, Choice<T1, T2, T3, T4, T5, T6>>(input, property, Choice.From<T1, T2, T3, T4, T5, T6>(value));

    public static T With<T, T1, T2, T3, T4, T5, T6>(this T input, Expression<Func<T, Choice<T1, T2, T3, T4, T5, T6>>> property, T3 value) => With<T, Choice<T1, T2, T3, T4, T5, T6>, Choice<T1, T2, T3, T4, T5, T6>>(input, property, Choice.From<T1, T2, T3, T4, T5, T6>(value));

    public static T With<T, T1, T2, T3, T4, T5, T6>(this T input, Expression<Func<T, Choice<T1, T2, T3, T4, T5, T6>>> property, T4 value) => With<T, Choice<T1, T2, T3, T4, T5, T6>, Choice<T1, T2, T3, T4, T5, T6>>(input, property, Choice.From<T1, T2, T3, T4, T5, T6>(value));

    public static T With<T, T1, T2, T3, T4, T5, T6>(this T input, Expression<Func<T, Choice<T1, T2, T3, T4, T5, T6>>> property, T5 value) => With<T, Choice<T1, T2, T3, T4, T5, T6>, Choice<T1, T2, T3, T4, T5, T6>>(input, property, Choice.From<T1, T2, T3, T4, T5, T6>(value));

    public static T With<T, T1, T2, T3, T4, T5, T6>(this T input, Expression<Func<T, Choice<T1, T2, T3, T4, T5, T6>>> property, T6 value) => With<T, Choice<T1, T2, T3, T4, T5, T6>, Choice<T1, T2, T3, T4, T5, T6>>(input, property, Choice.From<T1, T2, T3, T4, T5, T6>(value));

    /// <summary>
    /// Both arguments are null-checked and the body must be a member access before func runs. func
    /// then receives the original input, and its result is assigned along the member path.
    /// </summary>
    public static T With<T, TProp, TProp2>(this T input, Expression<Func<T, TProp>> property, Func<T, TProp2> func)
      where TProp2 : TProp
    {
      if (property == null)
        throw new ArgumentNullException(nameof(property));
      if (func == null)
        throw new ArgumentNullException(nameof(func));
      if (property.Body is MemberExpression me)
      {
        var value = func(input);
        return (T)With(input, me, value);
      }
      throw new ArgumentException($"With expects a MemberExpression. The provided expression was a {property.Body.GetType().Name}.", nameof(property));
    }

    /// <summary>
    /// Unlike the value forms, these evaluate func(input) while building the forwarded argument, so
    /// func runs before the member expression is validated.
    /// </summary>
    public static T With<T, TProp>(this T input, Expression<Func<T, Option<TProp>>> property, Func<T, TProp> func) => With<T, Option<TProp>, Option<TProp>>(input, property, Prelude.Optional(func(input)));

    /// <summary>
    /// The function is never invoked: its OptionNone return type only selects this overload, and
    /// the member is set to None.
    /// </summary>
    public static T With<T, TProp>(this T input, Expression<Func<T, Option<TProp>>> property, Func<T, OptionNone> func) => With<T, Option<TProp>, Option<TProp>>(input, property, Option<TProp>.None);

    /// <summary>
    /// This one forwards a lambda to the function-taking overload instead, so func runs there after
    /// its checks, with Result.From applied to its result.
    /// </summary>
    public static T With<T, TProp>(this T input, Expression<Func<T, Result<TProp>>> property, Func<T, TProp> func) => With<T, Result<TProp>, Result<TProp>>(input, property, i => Result.From(func(i)));

    public static T With<T, TProp>(this T input, Expression<Func<T, Result<TProp>>> property, Func<T, Exception> func) => With<T, Result<TProp>, Result<TProp>>(input, property, new Result<TProp>(func(input)));

    /// <summary>
    /// As with the value forms, the static return type of func picks which Choice case is built.
    /// </summary>
    public static T With<T, T1, T2>(this T input, Expression<Func<T, Choice<T1, T2>>> property, Func<T, T1> func) => With<T, Choice<T1, T2>, Choice<T1, T2>>(input, property, Choice.From<T1, T2>(func(input)));

    public static T With<T, T1, T2>(this T input, Expression<Func<T, Choice<T1, T2>>> property, Func<T, T2> func) => With<T, Choice<T1, T2>, Choice<T1, T2>>(input, property, Choice.From<T1, T2>(func(input)));

    public static T With<T, T1, T2, T3>(this T input, Expression<Func<T, Choice<T1, T2, T3>>> property, Func<T, T1> func) => With<T, Choice<T1, T2, T3>, Choice<T1, T2, T3>>(input, property, Choice.From<T1, T2, T3>(func(input)));

    public static T With<T, T1, T2, T3>(this T input, Expression<Func<T, Choice<T1, T2, T3>>> property, Func<T, T2> func) => With<T, Choice<T1, T2, T3>, Choice<T1, T2, T3>>(input, property, Choice.From<T1, T2, T3>(func(input)));

    public static T With<T, T1, T2, T3>(this T input, Expression<Func<T, Choice<T1, T2, T3>>> property, Func<T, T3> func) => With<T, Choice<T1, T2, T3>, Choice<T1, T2, T3>>(input, property, Choice.From<T1, T2, T3>(func(input)));

    public static T With<T, T1, T2, T3, T4>(this T input, Expression<Func<T, Choice<T1, T2, T3, T4>>> property, Func<T, T1> func) => With<T, Choice<T1, T2, T3, T4>, Choice<T1, T2, T3, T4>>(input, property, Choice.From<T1, T2, T3, T4>(func(input)));

    public static T With<T, T1, T2, T3, T4>(this T input, Expression<Func<T, Choice<T1, T2, T3, T4>>> property, Func<T, T2> func) => With<T, Choice<T1, T2, T3, T4>, Choice<T1, T2, T3, T4>>(input, property, Choice.From<T1, T2, T3, T4>(func(input)));

    public static T With<T, T1, T2, T3, T4>(this T input, Expression<Func<T, Choice<T1, T2, T3, T4>>> property, Func<T, T3> func) => With<T, Choice<T1, T2, T3, T4>, Choice<T1, T2, T3, T4>>(input, property, Choice.From<T1, T2, T3, T4>(func(input)));

    public static T With<T, T1, T2, T3, T4>(this T input, Expression<Func<T, Choice<T1, T2, T3, T4>>> property, Func<T, T4> func) => With<T, Choice<T1, T2, T3, T4>, Choice<T1, T2, T3, T4>>(input, property, Choice.From<T1, T2, T3, T4>(func(input)));

    public static T With<T, T1, T2, T3, T4, T5>(this T input, Expression<Func<T, Choice<T1, T2, T3, T4, T5>>> property, Func<T, T1> func) => With<T, Choice<T1, T2, T3, T4, T5>, Choice<T1, T2, T3, T4, T5>>(input, property, Choice.From<T1, T2, T3, T4, T5>(func(input)));

    public static T With<T, T1, T2, T3, T4, T5>(this T input, Expression<Func<T, Choice<T1, T2, T3, T4, T5>>> property, Func<T, T2> func) => With<T, Choice<T1, T2, T3, T4, T5>, Choice<T1, T2, T3, T4, T5>>(input, property, Choice.From<T1, T2, T3, T4, T5>(func(input)));

    public static T With<T, T1, T2, T3, T4, T5>(this T input, Expression<Func<T, Choice<T1, T2, T3, T4, T5>>> property, Func<T, T3> func) => With<T, Choice<T1, T2, T3, T4, T5>, Choice<T1, T2, T3, T4, T5>>(input, property, Choice.From<T1, T2, T3, T4, T5>(func(input)));

    public static T With<T, T1, T2, T3, T4, T5>(this T input, Expression<Func<T, Choice<T1, T2, T3, T4, T5>>> property, Func<T, T4> func) => With<T, Choice<T1, T2, T3, T4, T5>, Choice<T1, T2, T3, T4, T5>>(input, property, Choice.From<T1, T2, T3, T4, T5>(func(input)));

    public static T With<T, T1, T2, T3, T4, T5>(this T input, Expression<Func<T, Choice<T1, T2, T3, T4, T5>>> property, Func<T, T5> func) => With<T, Choice<T1, T2, T3, T4, T5>, Choice<T1, T2, T3, T4, T5>>(input, property, Choice.From<T1, T2, T3, T4, T5>(func(input)));

    public static T With<T, T1, T2, T3, T4, T5, T6>(this T input, Expression<Func<T, Choice<T1, T2, T3, T4, T5, T6>>> property, Func<T, T1> func) => With<T, Choice<T1, T2, T3, T4, T5, T6>, Choice<T1, T2, T3, T4, T5, T6>>(input, property, Choice.From<T1, T2, T3, T4, T5, T6>(func(input)));

    public static T With<T, T1, T2, T3, T4, T5, T6>(this T input, Expression<Func<T, Choice<T1, T2, T3, T4, T5, T6>>> property, Func<T, T2> func) => With<T, Choice<T1, T2, T3, T4, T5, T6>, Choice<T1, T2, T3, T4, T5, T6>>(input, property, Choice.From<T1, T2, T3, T4, T5, T6>(func(input)));

    public static T With<T, T1, T2, T3, T4, T5, T6>(this T input, Expression<Func<T, Choice<T1, T2, T3, T4, T5, T6>>> property, Func<T, T3> func) => With<T, Choice<T1, T2, T3, T4, T5, T6>, Choice<T1, T2, T3, T4, T5, T6>>(input, property, Choice.From<T1, T2, T3, T4, T5, T6>(func(input)));

    public static T With<T, T1, T2, T3, T4, T5, T6>(this T input, Expression<Func<T, Choice<T1, T2, T3, T4, T5, T6>>> property, Func<T, T4> func) => With<T, Choice<T1, T2, T3, T4, T5, T6>, Choice<T1, T2, T3, T4, T5, T6>>(input, property, Choice.From<T1, T2, T3, T4, T5, T6>(func(input)));

    public static T With<T, T1, T2, T3, T4, T5, T6>(this T input, Expression<Func<T, Choice<T1, T2, T3, T4, T5, T6>>> property, Func<T, T5> func) => With<T, Choice<T1, T2, T3, T4, T5, T6>, Choice<T1, T2, T3, T4, T5, T6>>(input, property, Choice.From<T1, T2, T3, T4, T5, T6>(func(input)));

    public static T With<T, T1, T2, T3, T4, T5, T6>(this T input, Expression<Func<T, Choice<T1, T2, T3, T4, T5, T6>>> property, Func<T, T6> func) => With<T, Choice<T1, T2, T3, T4, T5, T6>, Choice<T1, T2, T3, T4, T5, T6>>(input, property, Choice.From<T1, T2, T3, T4, T5, T6>(func(input)));

    /// <summary>
    /// Recursive core for member paths. skip is the index of the member read at this level, and
    /// exprs carries the path computed on the first call so that deeper levels reuse it.
    /// </summary>
    private static object With(object input, MemberExpression expr, object value, int skip = 0, List<MemberExpression> exprs = null)
    {
      // The cache is keyed by input.GetType() rather than the static T, so a derived instance uses
      // its own Cloner. A null input, including a null intermediate value on the path, throws
      // NullReferenceException here.
      var func = _GenericCloners.GetOrAdd(input.GetType(), type =>
      {
        // Finds a public static Clone taking exactly (type, string, object) on the closed Cloner
        // type, and the lambda converts the object argument to that type, unboxing value types.
        var method = typeof(Cloner<>).MakeGenericType(type).GetRuntimeMethod("Clone", new[] { type, typeof(string), typeof(object) });
        var inputParam = Expression.Parameter(typeof(object), "input");
        var nameParam = Expression.Parameter(typeof(string), "name");
        var valueParam = Expression.Parameter(typeof(object), "value");
        return Expression.Lambda<Func<object, string, object, object>>(
                Expression.Call(method, Expression.Convert(inputParam, type), nameParam, valueParam),
            inputParam, nameParam, valueParam).Compile();
      });
      // The replacement is computed first by recursing inward, so the innermost Clone call runs
      // first and each outer level receives the result of the level below it.
      var (name, nestedValue) = GetNestedValue();
      return func(input, name, nestedValue);

      (string name, object value) GetNestedValue()
      {
        // Trace for x => x.A.B.C, where expressions is [A, B, C]. At skip 0, 1 and 2 the count 3
        // is compared with 1, 2 and 3. The first two levels read input.A and then .B and recurse,
        // and the third returns ("C", value). Results then flow outward as Clone(b, "C", value),
        // Clone(a, "B", …) and Clone(input, "A", …).
        var expressions = exprs ?? GetMemberExpressions(expr);
        // At the last member, the name comes from expr, which is the innermost member, and the
        // caller's value is used unchanged. A one-member path such as x => x.A stops here
        // immediately.
        if (expressions.Count <= skip + 1)
          return (expr.Member.Name, value);
        // Reads the current member's value from input through its property getter and recurses one
        // level deeper with the same list.
        var nested = With(GetMethod(expressions).Invoke(input, null), expr, value, skip + 1, expressions);
        return (expressions[skip].Member.Name, nested);
      }

      // Follows each member's Expression while it is itself a member access, then reverses the
      // result so index 0 is the member nearest the lambda parameter.
      List<MemberExpression> GetMemberExpressions(MemberExpression me)
      {
        var result = new List<MemberExpression>();
        while (true)
        {
          if (!(me.Expression is MemberExpression new_me))
            break;
          result.Add(me);
          me = new_me;
        }
        // The outermost member is added after the loop because the break happens before it can be
        // added inside.
        result.Add(me);
        result.Reverse();
        return result;
      }

      MethodInfo GetMethod(List<MemberExpression> expressions)
      {
        // Every member except the last is read as a property, so a field in the middle of the path
        // fails this cast with InvalidCastException. The last member is not read here, because
        // only its name reaches Clone.
        var p = (PropertyInfo)expressions[skip].Member;
        return p.GetMethod;
      }
    }
  }
}
