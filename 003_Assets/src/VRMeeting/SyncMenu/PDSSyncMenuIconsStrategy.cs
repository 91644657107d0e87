using System.Collections.Generic;

namespace VRMeeting.SyncMenu
{
    /// <summary>
    /// Decides which central function icons of the sync menu show, by where the user is.
    /// </summary>
    public class PDSSyncMenuIconsStrategy
    {
        /// <summary>
        /// A location missing from this table shows no icons, and neither does an icon type not
        /// listed under its location. For example, MyARPersonal shows only userguide and signout,
        /// and MyPersonalOfficeEyra drops viverse and minimap.
        /// </summary>
        protected readonly Dictionary<LocationType, HashSet<IconTypeSO.IconType>> EnableIconsDict =
            new Dictionary<LocationType, HashSet<IconTypeSO.IconType>>
            {
                {
                    LocationType.SyncMeeting, new HashSet<IconTypeSO.IconType>
                    {
                        IconTypeSO.IconType.info, IconTypeSO.IconType.viverse, IconTypeSO.IconType.minimap,
                        IconTypeSO.IconType.userguide, IconTypeSO.IconType.signout
                    }
                },
                {
                    LocationType.MyPersonalOfficeNonEyra, new HashSet<IconTypeSO.IconType>
                    {
                        IconTypeSO.IconType.info, IconTypeSO.IconType.minimap,
                        IconTypeSO.IconType.userguide, IconTypeSO.IconType.signout
                    }
                },
                {
                    LocationType.MyPersonalOfficeEyra, new HashSet<IconTypeSO.IconType>
                    {
                        IconTypeSO.IconType.info, IconTypeSO.IconType.userguide, IconTypeSO.IconType.signout
                    }
                },
                {
                    LocationType.OtherPersonalOffice, new HashSet<IconTypeSO.IconType>
                    {
                        IconTypeSO.IconType.info, IconTypeSO.IconType.viverse, IconTypeSO.IconType.minimap,
                        IconTypeSO.IconType.userguide, IconTypeSO.IconType.signout
                    }
                },
                {
                    LocationType.MyARPersonal, new HashSet<IconTypeSO.IconType>
                    {
                        IconTypeSO.IconType.userguide, IconTypeSO.IconType.signout
                    }
                }
            };

        private readonly PDSLocationInfoMenuService locationService = new PDSLocationInfoMenuService();

        public static PDSSyncMenuIconsStrategy Create()
        {
            return new PDSSyncMenuIconsStrategy();
        }

        /// <summary> Whether the icon shows where the user is now. </summary>
        public virtual bool isNeedShow(IconTypeSO.IconType type)
        {
            // The location is read on every call, so answers follow room changes without building
            // a new strategy, at the cost of one lookup per icon.
            LocationType location = locationService.GetLocationDeviceType();
            HashSet<IconTypeSO.IconType> icons;
            return EnableIconsDict.TryGetValue(location, out icons) && icons.Contains(type);
        }
    }
}
