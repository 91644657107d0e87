using System;
using UnityEngine;

namespace VRAvatar
{
    /// <summary>
    /// Demo線上會議時本地角色自己的說話聲(麥克風)過濾類別，過濾後會消掉來自自己的聲音，避免說出去的話再從喇叭傳入麥克風
    /// </summary>
    public class AvatarSelfVoiceMuter : MonoBehaviour
    {
        /// <summary>
        /// 過濾聲音
        /// </summary>
        /// <param name="data">聲音訊號</param>
        /// <param name="channels">聲音的聲道數</param>
        private void OnAudioFilterRead(float[] data, int channels)
        {
            // Zeroes every sample in place, so all channels of this filter's output become
            // silence.
            Array.Clear(data, 0, data.Length);
        }
    }
}
