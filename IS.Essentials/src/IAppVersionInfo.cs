namespace IS.Essentials
{
    /// <summary> The installed application's version. </summary>
    public interface IAppVersionInfo
    {
        string CurrentVersion { get; }
    }
}
