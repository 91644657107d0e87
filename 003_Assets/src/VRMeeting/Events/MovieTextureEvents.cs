/*
 * Three event payloads keyed by a string: one reports whether a movie texture can be replaced, and
 * the other two carry a MovieTexture when it is created or destroyed.
 */
using JalveVik;

namespace VRMeeting.Events
{
    public class MovieTextureCanBeReplacedChangedEvent
    {
        /// <summary>
        /// These fields are public and not readonly, unlike most events here, so any holder of the
        /// event can overwrite them.
        /// </summary>
        public string key;
        public bool isCanbeReplaced;
        public MovieTextureCanBeReplacedChangedEvent(string key, bool isCanBeReplaced)
        {
            this.key = key;
            this.isCanbeReplaced = isCanBeReplaced;
        }
    }

    public class MovieTextureCreatedEvent
    {
        public string key;
        public MovieTexture movieTexture;
        public MovieTextureCreatedEvent(string key, MovieTexture movieTexture)
        {
            this.key = key;
            this.movieTexture = movieTexture;
        }
    }

    public class MovieTextureDestoryedEvent
    {
        public string key;
        public MovieTexture movieTexture;
        public MovieTextureDestoryedEvent(string key, MovieTexture movieTexture)
        {
            this.key = key;
            this.movieTexture = movieTexture;
        }
    }
}
