/*
 * Data contract for one pooled scroll list row: index, name, email, icon URL, check and tag flags,
 * plus the raw source object.
 */
namespace VRMeeting.SyncUiObj
{
    public interface IUGUIPoolScrollItemData
    {
        int ItemIndex { get; set; }
        string Name { get; set; }
        string Email { get; set; }
        string HeadIconUrl { get; set; }
        bool IsChecked { get; set; }
        bool IsAlwaysChecked { get; set; }
        bool IsEnableTag1 { get; set; }
        bool IsEnableTag2 { get; set; }
        object RawData { get; set; }
    }
}
