using System;
namespace IS.AnimationUtilities
{
    /// <summary>
    /// I animation helper.
    /// </summary>
    public interface IAnimationHelper
    {
        /// <summary>
        /// Shoulds the animate.
        /// </summary>
        /// <returns><c>true</c>, if animate was shoulded, <c>false</c> otherwise.</returns>
        Boolean ShouldAnimate();
    }
}
