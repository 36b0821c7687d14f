using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace IS.AnimationUtilities.Effects
{
    /// <summary>
    /// Values combine as flags. For example, Fade | ScaleTo (3) runs both animations, and None (0)
    /// runs neither.
    /// </summary>
    [Flags]
    /// <summary>
    /// Feedback animation type.
    /// </summary>
    public enum FeedbackAnimationType
    {
        /// <summary>
        /// The none.
        /// </summary>
        None = 0,
        /// <summary>
        /// The fade.
        /// </summary>
        Fade = 1,
        /// <summary>
        /// The scale to.
        /// </summary>
        ScaleTo = 2
    }

    /// <summary>
    /// Tap feedback effect.
    /// </summary>
    public class TapFeedbackEffect : RoutingEffect
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:IS.AnimationUtilities.Effects.TapFeedbackEffect"/> class.
        /// </summary>
        public TapFeedbackEffect() : base(AnimationEffectIds.TapFeedback)
        {
        }

        /// <summary>
        /// Animate the specified view and isBeginningAnimation.
        /// </summary>
        /// <param name="view">View.</param>
        /// <param name="isBeginningAnimation">If set to <c>true</c> is beginning animation.</param>
        public static void Animate(View view, bool isBeginningAnimation)
        {
            // Reads the view's own setting, so views without Animation set do nothing, because the
            // default is None.
            var animation = GetAnimation(view);

            if (animation.HasFlag(FeedbackAnimationType.Fade))
            {
                // The strength is the target opacity, so a lower value fades more. The default 0.5
                // goes to half opacity on press. Release always returns to 1.0, not to the opacity
                // the view had before.
                view.FadeTo((isBeginningAnimation ? GetFadeStrength(view) : 1.0), 50, Easing.CubicInOut);
            }

            // Both animations run in parallel, each for 50 ms. Neither is awaited, so Animate
            // returns before they finish.
            if (animation.HasFlag(FeedbackAnimationType.ScaleTo))
            {
                // The strength is the target scale. The default 0.85 shrinks the view to 85% of
                // its size. Coercion caps it at 1, so the view never grows on press.
                view.ScaleTo((isBeginningAnimation ? GetScaleToStrength(view) : 1.0), 50, Easing.CubicInOut);
            }
        }

        /// <summary>
        /// This only stores the handler on the view.
        /// </summary>
        public static readonly BindableProperty TappedProperty =
             BindableProperty.CreateAttached("Tapped", typeof(EventHandler), typeof(TapFeedbackEffect), default(EventHandler));

        /// <summary>
        /// Gets the tapped.
        /// </summary>
        /// <returns>The tapped.</returns>
        /// <param name="view">View.</param>
        public static EventHandler GetTapped(BindableObject view) =>
            ((EventHandler)view.GetValue(TappedProperty));

        /// <summary>
        /// Sets the tapped.
        /// </summary>
        /// <param name="view">View.</param>
        /// <param name="value">Value.</param>
        public static void SetTapped(BindableObject view, EventHandler value) =>
            view.SetValue(TappedProperty, value);

        /// <summary>
        /// This only stores the command on the view. GetCommand uses "as", so a stored value that
        /// is not an ICommand reads as null.
        /// </summary>
        public static readonly BindableProperty CommandProperty =
            BindableProperty.CreateAttached("Command", typeof(ICommand), typeof(TapFeedbackEffect), default(ICommand));

        /// <summary>
        /// Gets the command.
        /// </summary>
        /// <returns>The command.</returns>
        /// <param name="view">View.</param>
        public static ICommand GetCommand(BindableObject view) =>
            view.GetValue(CommandProperty) as ICommand;

        /// <summary>
        /// Sets the command.
        /// </summary>
        /// <param name="view">View.</param>
        /// <param name="value">Value.</param>
        public static void SetCommand(BindableObject view, ICommand value) =>
            view.SetValue(CommandProperty, value);

        /// <summary>
        /// The command parameter property.
        /// </summary>
        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.CreateAttached("CommandParameter", typeof(object), typeof(TapFeedbackEffect), default(object));

        /// <summary>
        /// Gets the command parameter.
        /// </summary>
        /// <returns>The command parameter.</returns>
        /// <param name="view">View.</param>
        public static object GetCommandParameter(BindableObject view) =>
            view.GetValue(CommandParameterProperty);

        /// <summary>
        /// Sets the command parameter.
        /// </summary>
        /// <param name="view">View.</param>
        /// <param name="value">Value.</param>
        public static void SetCommandParameter(BindableObject view, object value) =>
            view.SetValue(CommandParameterProperty, value);

        /// <summary>
        /// Stored per view. The default false means no repeat unless it is set.
        /// </summary>
        public static readonly BindableProperty RepeatOnHoldProperty =
            BindableProperty.CreateAttached("RepeatOnHold", typeof(bool), typeof(TapFeedbackEffect), false);

        /// <summary>
        /// Gets the repeat on hold.
        /// </summary>
        /// <returns>The repeat on hold.</returns>
        /// <param name="view">View.</param>
        public static bool GetRepeatOnHold(BindableObject view) =>
            (bool)view.GetValue(RepeatOnHoldProperty);

        /// <summary>
        /// Sets the repeat on hold.
        /// </summary>
        /// <param name="view">View.</param>
        /// <param name="value">If set to <c>true</c> value.</param>
        public static void SetRepeatOnHold(BindableObject view, bool value) =>
            view.SetValue(RepeatOnHoldProperty, value);

        /// <summary>
        /// The default None means Animate leaves the view unchanged until a flag is set.
        /// </summary>
        public static readonly BindableProperty AnimationProperty =
            BindableProperty.CreateAttached("Animation", typeof(FeedbackAnimationType), typeof(TapFeedbackEffect), FeedbackAnimationType.None);

        /// <summary>
        /// Gets the animation.
        /// </summary>
        /// <returns>The animation.</returns>
        /// <param name="view">View.</param>
        public static FeedbackAnimationType GetAnimation(BindableObject view) =>
            (FeedbackAnimationType)view.GetValue(AnimationProperty);

        /// <summary>
        /// Sets the animation.
        /// </summary>
        /// <param name="view">View.</param>
        /// <param name="value">Value.</param>
        public static void SetAnimation(BindableObject view, FeedbackAnimationType value) =>
            view.SetValue(AnimationProperty, value);

        /// <summary>
        /// Coerced into [0, 1] on every set. Values outside that range are clamped rather than
        /// rejected.
        /// </summary>
        public static readonly BindableProperty FadeStrengthProperty =
            BindableProperty.CreateAttached("FadeStrength", typeof(double), typeof(TapFeedbackEffect), 0.5, coerceValue: CoerceStrength);

        /// <summary>
        /// Gets the fade strength.
        /// </summary>
        /// <returns>The fade strength.</returns>
        /// <param name="view">View.</param>
        public static double GetFadeStrength(BindableObject view) =>
            Convert.ToDouble(view.GetValue(FadeStrengthProperty));

        /// <summary>
        /// Sets the fade strength.
        /// </summary>
        /// <param name="view">View.</param>
        /// <param name="value">Value.</param>
        public static void SetFadeStrength(BindableObject view, double value) =>
            view.SetValue(FadeStrengthProperty, value);

        /// <summary>
        /// Shares the same coercion as FadeStrength, so 1.2 is stored as 1.0, meaning no shrink.
        /// </summary>
        public static readonly BindableProperty ScaleToStrengthProperty =
           BindableProperty.CreateAttached("ScaleToStrength", typeof(double), typeof(TapFeedbackEffect), 0.85, coerceValue: CoerceStrength);

        /// <summary>
        /// Gets the scale to strength.
        /// </summary>
        /// <returns>The scale to strength.</returns>
        /// <param name="view">View.</param>
        public static double GetScaleToStrength(BindableObject view) =>
            Convert.ToDouble(view.GetValue(ScaleToStrengthProperty));

        /// <summary>
        /// Sets the scale to strength.
        /// </summary>
        /// <param name="bindable">Bindable.</param>
        /// <param name="value">Value.</param>
        public static void SetScaleToStrength(BindableObject bindable, double value) =>
            bindable.SetValue(ScaleToStrengthProperty, value);

        /// <summary>
        /// Coerces the strength.
        /// </summary>
        /// <returns>The strength.</returns>
        /// <param name="bindable">Bindable.</param>
        /// <param name="obj">Object.</param>
        static object CoerceStrength(BindableObject bindable, object obj)
        {
            // Only doubles are clamped. For example, 1.3 becomes 1.0 and -0.2 becomes 0.0.
            if (obj is double)
            {
                var strength = (double)obj;

                if (strength > 1)
                {
                    return 1.0;
                }
                else if (strength < 0)
                {
                    return 0.0;
                }

                // NaN fails both comparisons and is returned unchanged.
                return strength;
            }

            // Non-double values pass through untouched.
            return obj;
        }

        /// <summary>
        /// Stored per view. The default false means no vibration unless it is set.
        /// </summary>
        public static readonly BindableProperty ShouldVibrateProperty =
            BindableProperty.CreateAttached("ShouldVibrate", typeof(Boolean), typeof(TapFeedbackEffect), false);

        /// <summary>
        /// Gets the should vibrate.
        /// </summary>
        /// <returns><c>true</c>, if should vibrate was gotten, <c>false</c> otherwise.</returns>
        /// <param name="view">View.</param>
        public static Boolean GetShouldVibrate(BindableObject view) =>
            (Boolean)view.GetValue(ShouldVibrateProperty);

        /// <summary>
        /// Sets the should vibrate.
        /// </summary>
        /// <param name="view">View.</param>
        /// <param name="value">If set to <c>true</c> value.</param>
        public static void SetShouldVibrate(BindableObject view, Boolean value) =>
            view.SetValue(ShouldVibrateProperty, value);
    }
}
