using System;
namespace IS.AnimationUtilities
{

    /// <summary>
    /// Cross-platform animation helper.
    /// </summary>
    public static class CrossAnimationHelper
    {
        /// <summary>
        /// Shoulds the animate.
        /// </summary>
        /// <returns><c>true</c>, if animate was shoulded, <c>false</c> otherwise.</returns>
        public static Boolean ShouldAnimate()
        {
            // Each platform must register an IAnimationHelper. DependencyService.Get returns null
            // when none is registered, and this call then throws.
            return Xamarin.Forms.DependencyService.Get<IAnimationHelper>().ShouldAnimate();
        }
    }
}
