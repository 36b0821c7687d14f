/*
 * Null and default checks for any generic value, answered from per-type flags that a nested
 * generic class computes once per type argument.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using JetBrains.Annotations;

namespace RaltaTix.Functional
{
	public static class ObjectExt
	{
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool IsDefault<T>([NoEnumeration]this T value) => Check<T>.IsDefault(value);

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[ContractAnnotation("null => true; notnull => false")]
		public static bool IsNull<T>([NoEnumeration]this T value) => Check<T>.IsNull(value);

		private static class Check<T>
		{
			private static readonly bool _IsReferenceType;
			private static readonly bool _IsNullable;
			private static readonly EqualityComparer<T> _DefaultEqualityComparer;

			/// <summary>
			/// Runs once for each closed Check&lt;T&gt;, so the reflection cost is paid once per T.
			/// </summary>
			static Check()
			{
				_IsNullable = Nullable.GetUnderlyingType(typeof(T)) != null;
				_IsReferenceType =  !typeof(T).GetTypeInfo().IsValueType;
				_DefaultEqualityComparer = EqualityComparer<T>.Default;
			}

			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			internal static bool IsDefault(T value) => _DefaultEqualityComparer.Equals(value, default(T));

			/// <summary>
			/// Nullable&lt;T&gt; compares with its empty default, reference types with null, and
			/// plain value types are never null: IsNull(0) is false while IsDefault(0) is true.
			/// </summary>
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			internal static bool IsNull(T value) => 
				_IsNullable
					? value.Equals(default(T))
					: _IsReferenceType
						? _DefaultEqualityComparer.Equals(value, default(T))
						: false;
		}
	}
}
