using System.ComponentModel;
using System.Linq;

namespace IS.Widgets.Utilities.Validation
{
    /// <summary>
    /// Reports the validation errors of a reactive property (an INotifyDataErrorInfo over its
    /// Value). As with the input fields, errors show once they change, not on first binding.
    /// </summary>
    public class ReactiveValidationContext : ValidationContext
    {
        protected override void OnErrorContextChanged(object oldValue, object newValue)
        {
            if (oldValue is INotifyDataErrorInfo oldInfo)
            {
                oldInfo.ErrorsChanged -= OnErrorsChanged;
            }
            if (newValue is INotifyDataErrorInfo newInfo)
            {
                newInfo.ErrorsChanged += OnErrorsChanged;
            }
            ErrorText = string.Empty;
        }

        private void OnErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            var errors = ((INotifyDataErrorInfo)sender).GetErrors("Value")?.Cast<object>() ?? Enumerable.Empty<object>();
            ErrorText = string.Join(" ", errors);
        }
    }
}
