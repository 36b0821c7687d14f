using Xamarin.Forms;

namespace IS.AnimationUtilities
{
    /// <summary>
    /// Animation View.
    /// </summary>
    public class AnimationView : ContentView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IS.AnimationUtilities.AnimationView"/> class.
        /// </summary>
        public AnimationView()
        {


        }
    }
}
