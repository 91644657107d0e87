using System.Collections.Generic;

namespace VRMeeting.Lofi
{
    /// <summary>
    /// Two tracks are equal when they have the same id, type, url and title
    /// </summary>
    public class MusicEqualityComparer : IEqualityComparer<Music>
    {
        public bool Equals(Music x, Music y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }
            if (x == null || y == null)
            {
                return false;
            }
            return x.id == y.id && x.Type == y.Type && x.url == y.url && x.title == y.title;
        }

        public int GetHashCode(Music obj)
        {
            if (obj == null)
            {
                return 0;
            }
            // Only id and url are hashed, a subset of what Equals compares, so equal tracks always
            // get equal hashes.
            return obj.id.GetHashCode() ^ (obj.url ?? string.Empty).GetHashCode();
        }
    }
}
