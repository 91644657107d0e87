namespace VRMeeting
{
    // The build machine writes the build number here; a build made on a developer's machine says "LocalBuild".
    public static class BuildNumber
    {
        public const string BUILD_NUMBER = "LocalBuild";
    }
}
