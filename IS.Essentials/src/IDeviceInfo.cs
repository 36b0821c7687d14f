namespace IS.Essentials
{
    /// <summary> The device and operating system the application runs on. </summary>
    public interface IDeviceInfo
    {
        string Manufacturer { get; }

        string Model { get; }

        string OperatingSystemName { get; }

        string OperatingSystemVersion { get; }
    }
}
