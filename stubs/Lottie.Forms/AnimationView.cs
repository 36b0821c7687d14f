// Stand-in for Lottie's AnimationView (package Com.Airbnb.Xamarin.Forms.Lottie). No animation
// file is given and nothing is drawn; Play marks the view as playing.
using Xamarin.Forms;

namespace Lottie.Forms
{
    public class AnimationView : View
    {
        public static readonly BindableProperty IsPlayingProperty =
            BindableProperty.Create(nameof(IsPlaying), typeof(bool), typeof(AnimationView), false);

        public bool IsPlaying
        {
            get => (bool)GetValue(IsPlayingProperty);
            set => SetValue(IsPlayingProperty, value);
        }

        public void Play() => IsPlaying = true;
    }
}
