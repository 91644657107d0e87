using System.Collections.Generic;

namespace VRMeeting.Altatro.Bulletin
{
    // Told by the bulletin view model when the bulletins of the portals are ready.
    public interface AltatroBulletinCallback
    {
        /// <summary>
        /// Receives the bulletins of all portals in portal order; the list is empty when fetching
        /// failed.
        /// </summary>
        void DidGenerateData(List<IAltatroBulletingData> data);
    }
}
