/*
 * Builds, once for each type T, compiled delegates that copy a T, copy it with one property
 * replaced, build it from a name-to-value dictionary, or turn it into such a dictionary. Each
 * delegate comes from an expression tree. The tree calls the declared constructor with the most
 * parameters and fills its arguments from properties with the same name, ignoring case. It then
 * assigns writable properties. The public Clone and ToDict methods only invoke the cached
 * delegates, which read the property list in _AllProps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using JetBrains.Annotations;

namespace RaltaTix.Functional
{
	[PublicAPI]
	internal static class Cloner<T>
	{
		/// <summary>
		/// Each Lazy compiles its delegate on first use for this closed T, and every later call
		/// reuses it, so reflection and compilation cost is paid once per type.
		/// </summary>
		private static readonly Lazy<Func<T, T>> _CloneFunc = new Lazy<Func<T, T>>(GetCloneExpr);

		private static readonly Lazy<Func<T, string, object, T>> _CloneFuncWithProp = new Lazy<Func<T, string, object, T>>(GetCloneExprWithProp);

		private static readonly Lazy<Func<Dictionary<string, object>, T>> _CloneDictFunc = new Lazy<Func<Dictionary<string, object>, T>>(CloneWithOverrides);

		private static readonly Lazy<Func<T, Dictionary<string, object>>> _DictFunc = new Lazy<Func<T, Dictionary<string, object>>>(ObjToDict);

		public static T Clone(T input)
		{
			return _CloneFunc.Value(input);
		}

		/// <summary>
		/// Example: for properties Id and Name and a constructor (int id, string name), Clone(x,
		/// "name", "B") calls new T(x.Id, "B"); every other value comes from x.
		/// </summary>
		public static T Clone(T input, string propName, object propValue)
		{
			return _CloneFuncWithProp.Value(input, propName, propValue);
		}

		/// <summary>
		/// The dictionary needs a key for every property in _AllProps, because the built code reads
		/// each one through the indexer and a missing key throws KeyNotFoundException.
		/// </summary>
		public static T Clone(Dictionary<string, object> propertyDict)
		{
			return _CloneDictFunc.Value(propertyDict);
		}

		public static Dictionary<string, object> ToDict(T input)
		{
			return _DictFunc.Value(input);
		}

		private static Func<T, T> GetCloneExpr()
		{
			var type = typeof(T);
			var newExpr = Expression.Variable(type, "h");
			var input = Expression.Parameter(type);

			// When several constructors share the highest parameter count, First takes whichever
			// reflection lists first.
			var ctor = type.GetTypeInfo()
				.DeclaredConstructors
				.Select(i => new { Ctor = i, Parameters = (List<ParameterInfo>) i.GetParameters().ToList() })
				.OrderByDescending(i => i.Parameters.Count)
				.First();

			var allProps = _AllProps;

			// Each constructor parameter must match one property name, ignoring case; otherwise
			// the argument count no longer fits the constructor and Expression.New throws while
			// the delegate is built.
			var ctorProps = ctor.Parameters.SelectMany(ctorParam => allProps.Where(i => i.Name.ToLower() == ctorParam.Name.ToLower()),
				(ctorParam, prop) => Expression.MakeMemberAccess(input, prop));

			// Writable properties are assigned after construction, including any the constructor
			// already set, so their setters run again with the input's values.
			var assignments = allProps.Where(i => i.CanWrite).Select(prop => Expression.Assign(Expression.MakeMemberAccess(newExpr, prop),
				Expression.MakeMemberAccess(input, prop)));

			var body = new List<Expression>()
			{
				newExpr,
				Expression.Assign(newExpr, Expression.New(ctor.Ctor, ctorProps)),
			};

			body.AddRange(assignments);
			body.Add(newExpr);

			return Expression.Lambda<Func<T, T>>(Expression.Block(new[] { newExpr }, body), input).Compile();
		}

		private static Func<Dictionary<string, object>, T> CloneWithOverrides()
		{
			var type = typeof(T);
			var newExpr = Expression.Variable(type, "h");

			var dictType = typeof(Dictionary<string, object>);
			var dictExpr = Expression.Parameter(dictType);

			var ctor = type.GetTypeInfo()
				.DeclaredConstructors
				.Select(i => new { Ctor = i, Parameters = (List<ParameterInfo>) i.GetParameters().ToList() })
				.OrderByDescending(i => i.Parameters.Count)
				.First();

			var indexer = dictExpr.Type.GetRuntimeProperty("Item");
			var allProps = _AllProps;

			// Each value is the dictionary entry under the property's exact name, cast to the
			// property type; an entry of another type fails that cast when the delegate runs.
			var allIndexers = allProps
				.Select(i => new { i.Name, Expression = Expression.Convert(Expression.Property(dictExpr, indexer, Expression.Constant(i.Name)), i.PropertyType) })
				.ToDictionary(i => i.Name, i => i.Expression, StringComparer.CurrentCultureIgnoreCase);

			// allIndexers compares keys without case, so parameter "id" finds property "Id"; a
			// parameter with no such property throws while building.
			var ctorProps = ctor.Parameters.Select(i => allIndexers[i.Name]);

			var assignments = allProps.Where(i => i.CanWrite).Select(i => Expression.Assign(Expression.MakeMemberAccess(newExpr, i), allIndexers[i.Name]));

			var body = new List<Expression>()
			{
				newExpr,
				Expression.Assign(newExpr, Expression.New(ctor.Ctor, ctorProps)),
			};

			body.AddRange(assignments);
			body.Add(newExpr);

			return Expression.Lambda<Func<Dictionary<string, object>, T>>(Expression.Block(new[] { newExpr }, body), dictExpr).Compile();
		}

		private static Func<T, Dictionary<string, object>> ObjToDict()
		{
			var type = typeof(T);
			var dict = Expression.Variable(typeof(Dictionary<string, object>));
			// The lambda in First selects the first method named Add, and each property becomes
			// one Add(name, boxed value) call.
			var add = typeof(Dictionary<string, object>).GetRuntimeMethods().First(i => i.Name == "Add");
			var input = Expression.Parameter(type);

			var assignments = _AllProps.Select(i => new
				{
					Key = Expression.Constant(i.Name),
					Value = Expression.Convert(Expression.Property(input, i), typeof(object)),
				})
				.Select(i => Expression.Call(dict, add, i.Key, i.Value));

			var body = new List<Expression>()
			{
				dict,
				Expression.Assign(dict, Expression.New(typeof(Dictionary<string, object>))),
			};

			body.AddRange(assignments);
			body.Add(dict);

			return Expression.Lambda<Func<T, Dictionary<string, object>>>(Expression.Block(new[] { dict }, body), input).Compile();
		}

		private static Func<T, string, object, T> GetCloneExprWithProp()
		{
			var type = typeof(T);
			var newExpr = Expression.Variable(type, "duplicate");
			var originalObject = Expression.Parameter(type, "original");
			var propertyName = Expression.Parameter(typeof(string), "propertyName");
			var propertyValue = Expression.Parameter(typeof(object), "propertyValue");

			var ctor = type.GetTypeInfo()
				.DeclaredConstructors
				.Select(i => new { Ctor = i, Parameters = (List<ParameterInfo>) i.GetParameters().ToList() })
				.OrderByDescending(i => i.Parameters.Count)
				.First();

			var ctorProperties = ctor.Parameters.SelectMany(ctorParam => _AllProps.Where(i => string.Equals(i.Name, ctorParam.Name, StringComparison.CurrentCultureIgnoreCase))).ToList();

			// Properties passed to the constructor are left out here, so a replaced value is set
			// once and not assigned a second time.
			var notCtorProperties = _AllProps.Except(ctorProperties).Where(i => i.CanWrite);

			var ctorProps = ctorProperties.Select(i => GetConditionalMemberAccess(i, originalObject, propertyName, propertyValue));

			var assignments = notCtorProperties.Select(i => Expression.Assign(Expression.MakeMemberAccess(newExpr, i), GetConditionalMemberAccess(i, originalObject, propertyName, propertyValue)));

			var body = new List<Expression>()
			{
				newExpr,
				Expression.Assign(newExpr, Expression.New(ctor.Ctor, ctorProps)),
			};

			body.AddRange(assignments);
			body.Add(newExpr);

			return Expression.Lambda<Func<T, string, object, T>>(Expression.Block(new[] { newExpr }, body), originalObject, propertyName, propertyValue).Compile();
		}

		private static ConditionalExpression GetConditionalMemberAccess(PropertyInfo i, ParameterExpression originalObject, ParameterExpression propertyName, ParameterExpression propertyValue)
		{
			// The name test runs inside the compiled delegate each time it is called, once per
			// property, using current-culture case-insensitive comparison.
			var condition = Expression.Call(typeof(string), "Equals", null,
				Expression.Constant(i.Name, typeof(string)),
				propertyName,
				Expression.Constant(StringComparison.CurrentCultureIgnoreCase));

			var memberAccess = Expression.MakeMemberAccess(originalObject, i);
			var convert = Expression.Convert(propertyValue, i.PropertyType);
			// If propertyName matches no property, every branch takes the original value and the
			// result is a plain copy; a matching value of the wrong type makes the cast throw.
			return Expression.Condition(condition, convert, memberAccess);
		}

		/// <summary>
		/// The instance properties without index parameters, the only ones the routines can read or
		/// assign. Lazy defers building the routines until after static initialization, so this
		/// field is already set.
		/// </summary>
		private static readonly IReadOnlyList<PropertyInfo> _AllProps = typeof(T).GetRuntimeProperties().Where(i => i.GetMethod != null && !i.GetMethod.IsStatic && i.GetIndexParameters().Length == 0).ToList();
	}
}
