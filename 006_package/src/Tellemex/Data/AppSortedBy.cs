namespace Tellemex.Data
{
    /// <summary>
    /// The sorting value for GetMyAppList, GetAppUpdateList.
    /// </summary>
    public enum AppSortedBy
    {
        /// <summary>
        /// The declared order fixes each value's integer, so keep it when adding values.
        /// </summary>
        Title,
        TitleDescending,
        UpdateTime
    }
}
