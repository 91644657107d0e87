namespace Tellemex.CarVr.Data
{
    /// <summary>
    /// The filter value for GetMyAppList.
    /// </summary>
    public enum AppFilter
    {
        /// <summary>
        /// The declared order fixes each value's underlying integer, so keep it when inserting
        /// values.
        /// </summary>
        All,
        Installed,
        Uninstalled
    }
}
