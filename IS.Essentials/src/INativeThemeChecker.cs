namespace IS.Essentials
{
    /// <summary> Whether the platform reports its own light/dark theme to the application. </summary>
    public interface INativeThemeChecker
    {
        bool NativelySupportsAppThemes { get; }
    }
}
