namespace Braribex.Magnet.Apis
{
    // How custom launch arguments are given to a content.
    public enum ContentCustomLaunchArgumentMode
    {
        /// <summary>
        /// Zero value. The shorter LaunchContent overloads pass this with null arguments.
        /// </summary>
        Disabled,
        Append,
        Override
    }
}
