// Stand-in for Syncfusion's SfTimePicker (package Syncfusion.Xamarin.SfPicker): a time of day,
// two-way, and IsOpen while its dialog is open. Nothing is drawn; the host reads and sets Time.
using System;
using Xamarin.Forms;

namespace Syncfusion.XForms.Pickers
{
    public enum TimeFormat
    {
        HH_mm
    }

    public enum PickerMode
    {
        Default,
        Dialog
    }

    public class SfTimePicker : View
    {
        public static readonly BindableProperty TimeProperty =
            BindableProperty.Create(nameof(Time), typeof(TimeSpan), typeof(SfTimePicker), default(TimeSpan), BindingMode.TwoWay);

        public static readonly BindableProperty FormatProperty =
            BindableProperty.Create(nameof(Format), typeof(TimeFormat), typeof(SfTimePicker), TimeFormat.HH_mm);

        public static readonly BindableProperty PickerModeProperty =
            BindableProperty.Create(nameof(PickerMode), typeof(PickerMode), typeof(SfTimePicker), PickerMode.Default);

        /// <summary>
        /// Setting IsOpen opens nothing in this stub, where it is only stored. Syncfusion's picker
        /// shows its dialog while IsOpen is true.
        /// </summary>
        public static readonly BindableProperty IsOpenProperty =
            BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(SfTimePicker), false, BindingMode.TwoWay);

        public TimeSpan Time
        {
            get => (TimeSpan)GetValue(TimeProperty);
            set => SetValue(TimeProperty, value);
        }

        public TimeFormat Format
        {
            get => (TimeFormat)GetValue(FormatProperty);
            set => SetValue(FormatProperty, value);
        }

        public PickerMode PickerMode
        {
            get => (PickerMode)GetValue(PickerModeProperty);
            set => SetValue(PickerModeProperty, value);
        }

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }
    }
}
