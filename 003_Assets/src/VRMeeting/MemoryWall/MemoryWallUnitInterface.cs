/*
 * Contract for one memory wall unit: an ID, image setting and a loaded effect, selection, touch
 * and loading states, plus callbacks for starting image selection with a hand and for removal.
 */
using System;
using UnityEngine;

namespace VRMeeting.MemoryWall
{
    public interface MemoryWallUnitInterface
    {
        string GetUnitID();

        // 切換自己的 texture 貼上去
        void SetImage(Texture2D theTexture);

        void StartImageLoadedEffect();

        void SetSelected(bool on);

        void SetTouchable(bool on);

        // 設定開始準備讀取狀態（跑轉圈）
        void SetLoading(bool on);

        void SetOnStartSelectImage(Action<MemoryWallUnitInterface, CommonComponent.Hand> action);

        void SetOnRemoveImage(Action<MemoryWallUnitInterface> action);
    }
}
