// Stand-in for Syncfusion's SfComboBox (package Syncfusion.Xamarin.SfComboBox): a list to choose
// from, shown by DisplayMemberPath. SelectedItem is two-way and only takes an item of DataSource.
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.XForms.ComboBox
{
    public class SfComboBox : View
    {
        public static readonly BindableProperty DataSourceProperty =
            BindableProperty.Create(nameof(DataSource), typeof(IEnumerable), typeof(SfComboBox));

        public static readonly BindableProperty DisplayMemberPathProperty =
            BindableProperty.Create(nameof(DisplayMemberPath), typeof(string), typeof(SfComboBox));

        // An item missing from a given DataSource is refused and the previous selection stays.
        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfComboBox), null, BindingMode.TwoWay,
                coerceValue: (b, value) =>
                {
                    var comboBox = (SfComboBox)b;
                    return value == null || comboBox.DataSource == null || comboBox.DataSource.Cast<object>().Contains(value)
                        ? value
                        : comboBox.SelectedItem;
                });

        public IEnumerable DataSource
        {
            get => (IEnumerable)GetValue(DataSourceProperty);
            set => SetValue(DataSourceProperty, value);
        }

        public string DisplayMemberPath
        {
            get => (string)GetValue(DisplayMemberPathProperty);
            set => SetValue(DisplayMemberPathProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }
    }
}
