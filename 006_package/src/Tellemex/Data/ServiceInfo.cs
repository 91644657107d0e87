using System;
using UnityEngine;

namespace Tellemex.Data
{
    /// <summary>
    /// For getServiceInfo method. It can be optained by Tellemex.Core.TellemexAPI.GetServiceInfo
    /// </summary>
    [Serializable]
    public class ServiceInfo
    {
        /// <summary>
        /// Currnet API level
        /// </summary>
        [SerializeField] public int apiLevel;
        /// <summary>
        /// Supported min API level
        /// </summary>
        [SerializeField] public int minLevel;
        [SerializeField] public int versionCode;
        [SerializeField] public string versionName;
        [SerializeField] public string packageName;
        /// <summary>
        /// debug and stage are printed by ToString, so they show which service build answered.
        /// </summary>
        [SerializeField] public bool debug;
        [SerializeField] public bool stage;
        /// <summary>
        /// Placeholders 0 to 6 follow the argument order, so a new field needs both a placeholder
        /// and an argument.
        /// </summary>
        public override string ToString() { return string.Format("StoreInfo: lvl={0}, min={1}, ver=({2}:{3}), {4}, debug={5}, stage={6}", apiLevel, minLevel, versionCode, versionName, packageName, debug, stage); }
    }
}
