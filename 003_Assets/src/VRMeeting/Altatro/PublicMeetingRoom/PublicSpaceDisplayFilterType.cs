namespace VRMeeting.Altatro.PublicMeetingRoom
{
    // How the public space list is sorted and filtered.
    public enum PublicSpaceDisplayFilterType
    {
        /// <summary>
        /// Members take the values 0 to 4 in this order, so inserting one shifts every later value.
        /// </summary>
        Recommended,
        Interested,
        Visits,
        Latest,
        Oldest
    }
}
