/*
 * Activity that reads the device orientation from its configuration when created and on each
 * configuration change, exposing the latest value through CurrentOrientation for
 * IOrientationTracker users.
 */
using System;

using Android.Content.Res;
using Android.OS;

using IS.Widgets.Droid.Utilities;
using IS.Widgets.Utilities;

using Xamarin.Forms.Platform.Android;

namespace IS.Widgets.Droid.NativeWidgets
{
	public class OrientationTrackerActivity : FormsAppCompatActivity, IOrientationTracker
	{
		public DeviceOrientation CurrentOrientation { get; private set; }

		public event EventHandler<OrientationChangedEventArgs> OrientationChanged;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			CurrentOrientation = Resources.Configuration.Orientation.ToDeviceOrientation();
		}

		public override void OnConfigurationChanged(Configuration newConfig)
		{
			base.OnConfigurationChanged(newConfig);

			// The event is raised on every configuration change, including ones that leave the
			// orientation unchanged.
			CurrentOrientation = newConfig.Orientation.ToDeviceOrientation();
			OrientationChanged?.Invoke(this, new OrientationChangedEventArgs(CurrentOrientation));
		}
	}
}
