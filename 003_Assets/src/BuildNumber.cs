// The build machine writes the build number here; a build made on a developer's machine says "LocalBuild". It is in no
// namespace, so that each part of the app that names it (the log manager among them) finds it.
public static class BuildNumber
{
    /// <summary>
    /// A const, so the compiler copies its value into every caller that names it.
    /// </summary>
    public const string BUILD_NUMBER = "LocalBuild";
}
