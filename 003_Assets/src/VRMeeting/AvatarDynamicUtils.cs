/*
 * Holds the global settings that decide how other users' avatars are rendered, plus the per-layer
 * user-count thresholds that dynamic mode sorts them by. Setting changes raise an
 * AvatarDynamicSettingsEvent on the EventBus. The thresholds are rebuilt as running totals from a
 * UserNumberInLayer configuration when the visual quality, the total of other users or explicit
 * maximums change. Handlers map their sorted layer through stateOfLayers and query IsSortedInLayer
 * and IsLayerEmpty.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting.Events.Dynamic;

namespace VRMeeting {
    public class AvatarDynamicUtils {
        public enum OtherAvatarSettings {
            Invalid = -1,
            Origin,
            All_FullBodyImageDummy,
            All_SilhouetteDummy,
            All_Invisible,
            All_Disappeared,
            Dynamic,
            Length
        }

        /// <summary>
        /// Indexed by OtherAvatarSettings value, from Origin through Dynamic.
        /// </summary>
        public static readonly string[] otherAvatarSettingsLabels = new[] {
            "Origin",
            "All Full Body Image Dummy",
            "All Silhouette Dummy",
            "All Invisible",
            "All Disappeared",
            "Dynamic"
        };

        public static OtherAvatarSettings otherAvatarSetting = OtherAvatarSettings.Dynamic;

        public static bool IsDynamicMethod => otherAvatarSetting == OtherAvatarSettings.Dynamic;

        /// <summary>
        /// Layer index to display state; AvatarDynamicHandler.SortedLayer indexes this array.
        /// </summary>
        public static AvatarDynamicHandler.AvatarDynamicState[] stateOfLayers = new[] {
            AvatarDynamicHandler.AvatarDynamicState.Origin,
            AvatarDynamicHandler.AvatarDynamicState.FullBodyImageDummy,
            AvatarDynamicHandler.AvatarDynamicState.SilhouetteDummy
        };

        public static readonly string[] dynamicLoadingPeriodLabels = new[] {
            "None",
            "Per 1 second",
            "Per 3 seconds",
            "Per 5 seconds",
            "Per 10 seconds"
        };

        /// <summary>
        /// Parallel to dynamicLoadingPeriodLabels, with -1 paired with "None".
        /// </summary>
        public static readonly int[] dynamicLoadingPeriods = new[] { -1, 1, 3, 5, 10 };
        public static int dynamicLoadingPeriod = 3;
        public static float DummyUpdateInterval = 0.1f;

        /// <summary>
        /// Out-of-range indexes, including Length, are ignored and raise no event.
        /// </summary>
        public static void SetOtherAvatarSettingIndex(int index) {
            if (index >= 0 && index < (int)OtherAvatarSettings.Length)
                SetOtherAvatarSetting((OtherAvatarSettings)index);
        }

        public static void SetOtherAvatarSetting(OtherAvatarSettings value) {
            otherAvatarSetting = value;
            var event_ = new AvatarDynamicSettingsEvent();
            EventBus.TriggerEvent(event_);
        }

        public static void SetDynamicLoadingPeriodIndex(int index) {
            if (index >= 0 && index < dynamicLoadingPeriods.Length)
                SetDynamicLoadingPeriod(dynamicLoadingPeriods[index]);
        }

        public static void SetDynamicLoadingPeriod(int value) {
            dynamicLoadingPeriod = value;
            var event_ = new AvatarDynamicSettingsEvent();
            EventBus.TriggerEvent(event_);
        }

        /// <summary>
        /// All_Disappeared and Dynamic also map to Invisible, so under Dynamic a handler starts
        /// hidden until it is sorted into a layer.
        /// </summary>
        public static AvatarDynamicHandler.AvatarDynamicState GetCurrentState() {
            switch (otherAvatarSetting) {
                case OtherAvatarSettings.Origin:
                    return AvatarDynamicHandler.AvatarDynamicState.Origin;
                case OtherAvatarSettings.All_FullBodyImageDummy:
                    return AvatarDynamicHandler.AvatarDynamicState.FullBodyImageDummy;
                case OtherAvatarSettings.All_SilhouetteDummy:
                    return AvatarDynamicHandler.AvatarDynamicState.SilhouetteDummy;
                case OtherAvatarSettings.All_Invisible:
                case OtherAvatarSettings.All_Disappeared:
                case OtherAvatarSettings.Dynamic:
                    return AvatarDynamicHandler.AvatarDynamicState.Invisible;
            }

            return AvatarDynamicHandler.AvatarDynamicState.Origin;
        }

        public static void UpdateSettingsSlider(GameObject obj, bool on) {
            if (obj != null) {
                // Shows one of the two child objects and hides the other.
                obj.transform.Find("SetSliderOn").gameObject.SetActive(on);
                obj.transform.Find("SetSlider").gameObject.SetActive(!on);
            }
        }

        private static AvatarDynamicConfigure.UserNumberInLayer userNumberInLayer =
            new AvatarDynamicConfigure.UserNumberInLayer();

        /// <summary>
        /// Cumulative thresholds: {3,6,100} puts the first 3 users in layer 0, the next 3 in layer
        /// 1 and users up to the 100th in layer 2.
        /// </summary>
        private static int[] maxDynamicUsersThresholds = new int[3] { 3, 6, 100 };
        private static int[] dynamicUsersThresholds = new int[3] { 3, 6, 100 };
        /// <summary>
        /// Used in capture selfie mode. Copied from the normal thresholds except on the Eyra
        /// headset, where it keeps its previous values, initially {20,20,100}.
        /// </summary>
        private static int[] dynamicUsersInCaptureThresholds = new int[3] { 20, 20, 100 };

        /// <summary>
        /// Turns off the total-user path, so later UpdateDynamicUsersThresholdByNum calls take the
        /// fixed layer-count branch.
        /// </summary>
        public static void UpdateMaxDynamicUsersThreshold(int first, int second, int third) {
            userNumberInLayer.isRefreshedByTotalUsers = false;
            maxDynamicUsersThresholds[0] = first;
            maxDynamicUsersThresholds[1] = second;
            maxDynamicUsersThresholds[2] = third;
            UpdateDynamicUsersThreshold();
        }

        private static void UpdateDynamicUsersThreshold() {
            dynamicUsersThresholds[0] = maxDynamicUsersThresholds[0];
            dynamicUsersThresholds[1] = maxDynamicUsersThresholds[1];
            dynamicUsersThresholds[2] = maxDynamicUsersThresholds[2];
            if (VRSystem.instance != null && VRSystem.instance.CurrentHeadSetDevice != VRHeadSetDevice.Eyra) {
                dynamicUsersInCaptureThresholds[0] = dynamicUsersThresholds[0];
                dynamicUsersInCaptureThresholds[1] = dynamicUsersThresholds[1];
                dynamicUsersInCaptureThresholds[2] = dynamicUsersThresholds[2];
            }
        }

        private static int mTotalOtherUsers = 0;

        public static void UpdateTotalOtherUsers(int totalNum) { mTotalOtherUsers = totalNum; }

        public static float dynamicLoadingHmdStaticThreshold = 0.5f;

        // threshold for aniamtion clip
        public static readonly float DUMMY_ANIMATE_CLIP_THRESHOLD = 0.05f;

        private static int debugDynamicUsersFirstThreshold = -1;

        public static void RefreshUserNumberInLayer() {
            if (VRSystem.instance != null) {
                // At Low quality, a positive debug threshold overrides layer 0 and fixes the other
                // counts. Example: debug 4 gives running totals {4,14,1014}.
                if (QualityUtils.GetCurrentVisualQuality() == VisualQuality.Low) {
                    if (debugDynamicUsersFirstThreshold > 0) {
                        userNumberInLayer.layer1 = debugDynamicUsersFirstThreshold;
                        userNumberInLayer.layer2 = 10;
                        userNumberInLayer.layer3 = 1000;
                    } else
                        userNumberInLayer = AvatarDynamicConfigure.MACOS_LOW_UserNumberInLayer;
                } else
                    userNumberInLayer = AvatarDynamicConfigure.MACOS_UserNumberInLayer;
            }

            maxDynamicUsersThresholds[0] = userNumberInLayer.layer1;
            // Per-layer counts become running totals, so each threshold is the last index plus one
            // that belongs to that layer or any earlier one.
            maxDynamicUsersThresholds[1] = maxDynamicUsersThresholds[0] + userNumberInLayer.layer2;
            maxDynamicUsersThresholds[2] = maxDynamicUsersThresholds[1] + userNumberInLayer.layer3;
            UpdateDynamicUsersThreshold();
        }

        public static void UpdateDynamicUsersThresholdByNum() {
            // When sized by total users, the config is recomputed from the current total first.
            // Otherwise more than 100 others shrinks layer 0 to one user: with counts 3/3/94 and
            // 120 users the totals become {1,4,98}.
            if (userNumberInLayer.isRefreshedByTotalUsers) {
                userNumberInLayer.ApplyTotalUsers(mTotalOtherUsers);
                maxDynamicUsersThresholds[0] = userNumberInLayer.layer1;
                maxDynamicUsersThresholds[1] = maxDynamicUsersThresholds[0] + userNumberInLayer.layer2;
                maxDynamicUsersThresholds[2] = maxDynamicUsersThresholds[1] + userNumberInLayer.layer3;
                UpdateDynamicUsersThreshold();
            } else {
                if (mTotalOtherUsers > 100)
                    maxDynamicUsersThresholds[0] = 1;
                else
                    maxDynamicUsersThresholds[0] = userNumberInLayer.layer1;

                maxDynamicUsersThresholds[1] = maxDynamicUsersThresholds[0] + userNumberInLayer.layer2;
                maxDynamicUsersThresholds[2] = maxDynamicUsersThresholds[1] + userNumberInLayer.layer3;
                UpdateDynamicUsersThreshold();
            }
        }


        public static void SetDebugDynamicUsersFirstThreshold(int val) { debugDynamicUsersFirstThreshold = val; }

        /// <summary>
        /// Layers past the array always match. Otherwise the user's index must be below the running
        /// total, e.g. with {3,6,100}, index 4 fails layer 0 and passes layer 1.
        /// </summary>
        public static bool IsSortedInLayer(int layer, int i, bool isCaptureSelfieMode = false) {
            if (isCaptureSelfieMode)
                return layer >= dynamicUsersInCaptureThresholds.Length || i < dynamicUsersInCaptureThresholds[layer];
            return layer >= dynamicUsersThresholds.Length || i < dynamicUsersThresholds[layer];
        }

        /// <summary>
        /// Reports per-layer counts, not running totals: {3,6,100} with 12 users gives "3/3/94/12".
        /// </summary>
        public static string ToDynamicUsersThresholds() {
            return dynamicUsersThresholds[0] + "/" + (dynamicUsersThresholds[1] - dynamicUsersThresholds[0]) + "/" +
                   (dynamicUsersThresholds[2] - dynamicUsersThresholds[1]) + "/" + mTotalOtherUsers;
        }

        /// <summary>
        /// A layer is empty when its running total doesn't exceed the previous layer's, meaning no
        /// users are assigned to it.
        /// </summary>
        public static bool IsLayerEmpty(int layer) { return dynamicUsersThresholds[layer] <= dynamicUsersThresholds[layer - 1]; }
        /// <summary>
        /// True when the dynamic method is off, or when there are more other users than layer 0 can
        /// hold.
        /// </summary>
        public static bool IsApplyDynamicMethod() {
            return IsDynamicMethod == false || dynamicUsersThresholds[0] < mTotalOtherUsers;
        }
    }
}
