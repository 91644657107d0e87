/*
 * Pairs a media resource URI with its ContentMediaType.
 */
using System;

namespace Braribex.Magnet.Apis
{
    public class ContentMediaInfo
    {
        public Uri Resource { get; set; }

        public ContentMediaType Type { get; set; }
    }
}
