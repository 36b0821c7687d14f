using System;
using System.Linq;
using Xamarin.Forms;

namespace IS.AnimationUtilities.Effects
{
    /// <summary>
    /// Animation view effects.
    /// </summary>
    public static class AnimationViewEffects
    {
        /// <summary>
        /// The default is false, so setting false on a view that never had it set raises no change
        /// and attaches nothing.
        /// </summary>
        public static readonly BindableProperty HasTapFeedbackProperty =
        BindableProperty.CreateAttached("HasTapFeedback", typeof(bool), typeof(TapFeedbackEffect), false, propertyChanged: (bindable, value, newValue) =>
        {
            // Each change builds a new effect instance. A bindable that is not a View becomes null
            // here and is ignored.
            OnEffectAttachRequested(bindable as View, (bool)newValue, new TapFeedbackEffect());
        });

        /// <summary>
        /// Ons the effect attach requested.
        /// </summary>
        /// <param name="view">View.</param>
        /// <param name="shouldAttach">If set to <c>true</c> should attach.</param>
        /// <param name="effectToAttach">Effect to attach.</param>
        static void OnEffectAttachRequested(Element view, bool shouldAttach, Effect effectToAttach)
        {
            if (view == null)
            {
                return;
            }

            if (shouldAttach)
            {
                // Only reached when the value changes to true, so setting true again does not add
                // a second effect.
                view.Effects.Add(effectToAttach);
            }
            else
            {
                // Matching is by type, not instance, because the effect added earlier is a
                // different object from the one passed in now. Only the first match is removed.
                var toRemove = view.Effects.FirstOrDefault(e => e.GetType() == effectToAttach.GetType());

                if (toRemove != null)
                {
                    view.Effects.Remove(toRemove);
                }
            }
        }

        /// <summary>
        /// Gets the has tap feedback.
        /// </summary>
        /// <returns><c>true</c>, if has tap feedback was gotten, <c>false</c> otherwise.</returns>
        /// <param name="view">View.</param>
        public static Boolean GetHasTapFeedback(BindableObject view)
        {
            return (view.GetValue(HasTapFeedbackProperty) as Boolean?).GetValueOrDefault(true);
        }

        /// <summary>
        /// Sets the has tap feedback.
        /// </summary>
        /// <param name="view">View.</param>
        /// <param name="hasPressedEffect">If set to <c>true</c> has pressed effect.</param>
        public static void SetHasTapFeedback(BindableObject view, Boolean hasPressedEffect)
        {
            // Setting the value runs the propertyChanged handler, which adds or removes the effect
            // on the view.
            view.SetValue(HasTapFeedbackProperty, hasPressedEffect);
        }

    }
}
