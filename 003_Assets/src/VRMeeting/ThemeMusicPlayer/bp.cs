namespace VRMeeting.ThemeMusicPlayer
{
    // A theme (music index) and a playing position (normalized time) sent together.
    public struct bp<TIndex, TNormal>
    {
        public readonly TIndex idx;
        public readonly TNormal normal;

        /// <summary>
        /// Both fields are readonly, so a value is fixed once built.
        /// </summary>
        public bp(TIndex idx, TNormal normal)
        {
            this.idx = idx;
            this.normal = normal;
        }
    }
}
