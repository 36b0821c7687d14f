/*
 * A Frame-based view whose bindable AllowDelete flag can be set from bindings, and whose handlers
 * open its start and end time pickers.
 */
using System;
using Xamarin.Forms;

namespace eBill.Forms.MyRouter.IPRestrictions
{
    public partial class AccessRestrictionEntryView : Frame
    {
        public bool AllowDelete
        {
            get => (bool)GetValue(AllowDeleteProperty);
            set => SetValue(AllowDeleteProperty, value);
        }

        /// <summary>
        /// No default value is passed, so AllowDelete starts as false.
        /// </summary>
        public static readonly BindableProperty AllowDeleteProperty = BindableProperty.Create(nameof(AllowDelete), typeof(bool), typeof(AccessRestrictionEntryView));

        public AccessRestrictionEntryView()
        {
            // Creates the markup-declared StartPicker and EndPicker, which the handlers below
            // need.
            InitializeComponent();
        }

        /// <summary>
        /// Event handler that opens the start picker by setting IsOpen.
        /// </summary>
        void ShowStartTimePicker(object sender, EventArgs e)
        {
            StartPicker.IsOpen = true;
        }

        void ShowEndTimePicker(object sender, EventArgs e)
        {
            EndPicker.IsOpen = true;
        }
    }
}
