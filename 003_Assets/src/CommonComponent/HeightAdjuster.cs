using UnityEngine;

namespace CommonComponent
{
    /// <summary> Moves the head and controllers of the camera rig up or down by an offset (e.g. for sitting). </summary>
    public class HeightAdjuster : MonoBehaviour
    {
        float hmdOffset = 0.0f;

        public float HMDOffset => hmdOffset;

        public void SetHMDOffset(float offset)
        {
            // Replaces the local height instead of adding to it; for example, -0.4 puts local y at
            // -0.4 whatever it was. x and z are kept.
            hmdOffset = offset;
            Vector3 position = transform.localPosition;
            transform.localPosition = new Vector3(position.x, offset, position.z);
        }
    }
}
