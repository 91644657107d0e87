using System.Diagnostics;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Tellemex.Utility.Trace
{
    /// <summary>
    /// Add a MonoBehaviour script for debuging,
    /// </summary>
    internal class TraceDebugger :MonoBehaviour
    {
    }
}
