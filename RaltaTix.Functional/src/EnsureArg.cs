using System;
using JetBrains.Annotations;

namespace RaltaTix.Functional
{
    /// <summary>
    /// Provides functionality for asserting that method parameters meet certain conditions
    /// </summary>
    public static class EnsureArg
    {
        /// <summary>
        /// Asserts that the provided argument is not null.
        /// </summary>
        /// <param name="name">The name of the argument being checked</param>
        /// <typeparam name="T">The type of the argument being checked</typeparam>
        [System.Diagnostics.DebuggerStepThrough]
        [ContractAnnotation("value:null => halt")]
        public static void IsNotNull<T>([NoEnumeration] T value, [InvokerParameterName] string name)
        {
            // Throws ArgumentNullException carrying the caller's parameter name. The
            // ContractAnnotation lets JetBrains analysis treat the argument as non-null after this
            // call.
            if (value.IsNull())
                throw new ArgumentNullException(name);
        }
    }
}
