using Xamarin.Forms;

namespace IS.Widgets.Utilities.Validation
{
    /// <summary>
    /// One source of validation errors for a ValidationView: ErrorContext is the validated object,
    /// ErrorText the errors it currently reports, joined by spaces, or empty.
    /// </summary>
    public abstract class ValidationContext : BindableObject
    {
        public static readonly BindableProperty ErrorContextProperty = BindableProperty.Create(nameof(ErrorContext), typeof(object), typeof(ValidationContext), null, propertyChanged: (b, o, n) => ((ValidationContext)b).OnErrorContextChanged(o, n));

        public static readonly BindableProperty ErrorTextProperty = BindableProperty.Create(nameof(ErrorText), typeof(string), typeof(ValidationContext), string.Empty);

        public object ErrorContext
        {
            get => GetValue(ErrorContextProperty);
            set => SetValue(ErrorContextProperty, value);
        }

        public string ErrorText
        {
            get => (string)GetValue(ErrorTextProperty);
            protected set => SetValue(ErrorTextProperty, value);
        }

        protected abstract void OnErrorContextChanged(object oldValue, object newValue);
    }
}
