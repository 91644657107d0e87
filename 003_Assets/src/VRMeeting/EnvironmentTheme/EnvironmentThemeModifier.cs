/*
 * Serializable environment theme data: a list of hour and preset pairs, each preset holding a
 * skybox material, an orb preview material and groups of VFX objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VRMeeting.EnvironmentTheme
{
    [Serializable]
    internal struct EnvironmentThemePreset
    {
        public Material skyboxMaterial;

        public Material orbPreviewMaterial;

        public List<GameObject> vfxGroups;
    }

    [Serializable]
    internal struct EnvironmentThemeSettings
    {
        public HourPresetPair[] hourToPresetMap;
    }

    [Serializable]
    internal struct HourPresetPair
    {
        public int hour;
        public EnvironmentThemePreset preset;
    }
}
