namespace CommonComponent
{
    /// <summary> The base of the ways the audio manager plays sounds (plain, Resonance or Vive 3D spatial audio). </summary>
    public abstract class AudioManagerMethod
    {
    }
}
