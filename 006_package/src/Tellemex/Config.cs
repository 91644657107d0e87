/*
 * Holds fixed, package-wide settings: the name CarVr and two feature switches, network image
 * caching and trace debugging, both set off.
 */
using UnityEngine;

namespace Tellemex
{
    /// <summary>
    /// Specify default values.
    /// </summary>
    public static class Config
    {
        internal static void PeriodUpdate()
        {
        }

        internal static readonly string Name = "CarVr";

        internal static readonly bool EnableNetworkImageCache = false;

        internal static readonly bool EnableTraceDebugger = false;
    }
}
