/*
 * A Frame-based view whose layout comes from its XAML partial, adding a bindable boolean
 * ShowDelete so a parent page can bind it.
 */
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eBill.Forms.MyRouter.DHCPReservations
{
    public partial class ReservationEntryView : Frame
    {
        #region FIELDS

        /// <summary>
        /// Defaults to false and binds two-way by default, so changes made inside the view flow
        /// back to the bound source.
        /// </summary>
        public static readonly BindableProperty ShowDeleteProperty =
            BindableProperty.Create("ShowDelete", typeof(bool), typeof(ReservationEntryView), default(bool), BindingMode.TwoWay);

        #endregion FIELDS

        #region CONTRUCTOR

        public ReservationEntryView()
        {
            InitializeComponent();
        }

        #endregion CONTRUCTOR

        #region PROPERTIES

        /// <summary>
        /// Wraps GetValue and SetValue so direct sets and bindings share one stored value.
        /// </summary>
        public bool ShowDelete
        {
            get
            {
                return (bool)GetValue(ShowDeleteProperty);
            }
            set
            {
                SetValue(ShowDeleteProperty, value);
            }
        }

        #endregion PROPERTIES
    }
}
