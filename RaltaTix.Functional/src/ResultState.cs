/*
 * Two states of a result: Error is 0, Ok is 1.
 */
using JetBrains.Annotations;

namespace RaltaTix.Functional
{
	[PublicAPI]
	internal enum ResultState : int
	{
		Error = 0,
		Ok = 1,
	}
}
