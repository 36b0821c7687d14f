using System;
using JetBrains.Annotations;

namespace RaltaTix.Functional
{
    /// <summary>
    /// The message is built as "&lt;type&gt; is in an invalid state.", so Default and the
    /// parameterless constructor both read "Value is in an invalid state."
    /// </summary>
    [Serializable]
    public class InvalidException : Exception
    {
        /// The default instance of the <see cref="InvalidException"/>.
        [NotNull]
        public static readonly InvalidException Default = new InvalidException("Value");

        /// Initializes a new instance of the <see cref="InvalidException"/> class.
        public InvalidException(string type = "Value")
            : base($"{type} is in an invalid state.") { }

        /// Initializes a new instance of the <see cref="InvalidException"/> class.
        /// with an inner exception reference.
        public InvalidException(string message, [NotNull] Exception innerException)
            : base(message, innerException) { }
    }
}
