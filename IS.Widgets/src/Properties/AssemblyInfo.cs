using Xamarin.Forms;

// The pages name the widgets by either schema URI as well as by clr-namespace.
[assembly: XmlnsDefinition("http://schemas.jalrolio.com/xamarin/widgets", "IS.Widgets.Views")]
[assembly: XmlnsDefinition("http://schemas.jalrolio.com/xamarin/widgets", "IS.Widgets.Converters")]
[assembly: XmlnsDefinition("http://schemas.jalrolio.com/xamarin/widgets", "IS.Widgets.Extensions")]
[assembly: XmlnsDefinition("http://schemas.jalrolio.com/xamarin/widgets", "IS.Widgets.Utilities.Validation")]
[assembly: XmlnsDefinition("http://schemas.jalrolio.com/xamarin/widgets", "IS.Widgets.Resources")]
[assembly: XmlnsDefinition("http://schemas.innovsys.com/xamarin/widgets", "IS.Widgets.Views")]
[assembly: XmlnsDefinition("http://schemas.innovsys.com/xamarin/widgets", "IS.Widgets.Converters")]
[assembly: XmlnsDefinition("http://schemas.innovsys.com/xamarin/widgets", "IS.Widgets.Extensions")]
[assembly: XmlnsDefinition("http://schemas.innovsys.com/xamarin/widgets", "IS.Widgets.Utilities.Validation")]
[assembly: XmlnsDefinition("http://schemas.innovsys.com/xamarin/widgets", "IS.Widgets.Resources")]
