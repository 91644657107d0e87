/*
 * Keeps two callback tables keyed by priority, one for pause/resume and one for quit, and passes
 * Unity's OnApplicationPause and OnApplicationQuit messages on to them in a fixed order. Other
 * components reach the manager through instance, which finds it in the scene and caches it. They
 * register at most one callback per priority level, with the priority cast to int as the
 * dictionary key. On pause and quit, callbacks run from the highest level down to 0, and on resume
 * from 0 up, so the lowest level is handled last on the way down and first on the way back. Each
 * table is created on its first registration, and the handlers do nothing while their table is
 * null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// The application life cycle manager.
    /// </summary>
    public class VRMeetingAppLifeCycleManager : MonoBehaviour
    {
        // Static singleton property.
        public static VRMeetingAppLifeCycleManager instance
        {
            // The first access searches the scene and caches the result. While no manager exists,
            // it logs an error, returns null and searches again on the next access.
            get
            {
                // Uses Unity's object-to-bool conversion, so a destroyed manager also counts as
                // missing and triggers a new search.
                if (!lifeCycleMgr)
                {
                    lifeCycleMgr = FindObjectOfType(typeof (VRMeetingAppLifeCycleManager)) as VRMeetingAppLifeCycleManager;

                    if (!lifeCycleMgr)
                    {
                        Debug.LogError("There need to be one active VRMeetingAppLifeCycleManager script on a GameObject in your scene.");
                    }
                }
                return lifeCycleMgr;
            }
        }

        /// <summary>
        /// Callback (no argument) is used for quit handlers. Callback&lt;bool&gt; is used for pause
        /// handlers, which receive true on pause and false on resume.
        /// </summary>
        public delegate void Callback();
        public delegate void Callback<T>(T arg1);

        /// <summary>
        /// Static backing field for instance, so every caller shares the one cached reference.
        /// </summary>
        private static VRMeetingAppLifeCycleManager lifeCycleMgr;

        /// <summary>
        /// Keyed by (int)priority, so each level holds at most one pause callback. It stays null
        /// until the first registration.
        /// </summary>
        private Dictionary<int, Callback<bool>> applicationPauseCallbackTable;

        /// <summary>
        /// Same layout as the pause table, but for quit callbacks, which take no argument.
        /// </summary>
        private Dictionary<int, Callback> applicationQuitCallbackTable;

        /// <summary>Register application pause callback and process it when OnApplicationPause.</summary>
        /// <param name="priority">The priority to process application pause callback.</param>
        /// <param name="callbackFunction">Callback function to process OnApplicationPause.</param>
        public void RegisterApplicationPauseCallback(VRMeetingAppLifeCyclePriority priority, Callback<bool> callbackFunction)
        {
            // Size serves as the count of priority levels and bounds the dispatch loops, so it is
            // rejected as a key.
            if (priority == VRMeetingAppLifeCyclePriority.Size)
            {
                Debug.LogError("[VRMeetingAppLifeCycleManager::RegisterApplicationPauseCallback] Size is not a valid priority level.");
                return;
            }
            if (applicationPauseCallbackTable == null)
            {
                applicationPauseCallbackTable = new Dictionary<int, Callback<bool>>();
            }

            // A second registration at a level that is already taken is rejected with an error.
            // The first callback is neither replaced nor chained, so two components cannot share a
            // priority.
            if (applicationPauseCallbackTable.ContainsKey((int)priority) == false)
            {
                Debug.Log("[VRMeetingAppLifeCycleManager::RegisterApplicationPauseCallback] Register application-pause callback successfully: " + priority.ToString());
                applicationPauseCallbackTable.Add((int)priority, callbackFunction);
            }
            else
            {
                Debug.LogError("[VRMeetingAppLifeCycleManager::RegisterApplicationPauseCallback] Register application-pause callback failed bacause the key already exists: " + priority.ToString());
            }
        }

        /// <summary>Unregister application pause callback.</summary>
        /// <param name="priority">The priority to process application pause callback.</param>
        /// <param name="callbackFunction">Callback function to process OnApplicationPause.</param>
        public void UnregisterApplicationPauseCallback(VRMeetingAppLifeCyclePriority priority, Callback<bool> callbackFunction)
        {
            if (priority == VRMeetingAppLifeCyclePriority.Size)
            {
                Debug.LogError("[VRMeetingAppLifeCycleManager::UnregisterApplicationPauseCallback] Size is not a valid priority level.");
                return;
            }
            if (applicationPauseCallbackTable == null)
            {
                return;
            }

            // Removal goes by priority alone and callbackFunction is not compared, so whatever is
            // registered at that level is removed.
            if (applicationPauseCallbackTable.ContainsKey((int)priority) == true)
            {
                applicationPauseCallbackTable.Remove((int)priority);
                Debug.Log("[VRMeetingAppLifeCycleManager::UnregisterApplicationPauseCallback] Unregister application-pause callback successfully: " + priority.ToString());
            }
            else
            {
                Debug.Log("[VRMeetingAppLifeCycleManager::UnregisterApplicationPauseCallback] Unregister application-pause callback failed (key not found): " + priority.ToString());
            }
        }

        /// <summary>Register application quit callback and process it when OnApplicationQuit.</summary>
        /// <param name="priority">The priority to process application quit callback.</param>
        /// <param name="callbackFunction">Callback function to process OnApplicationQuit.</param>
        public void RegisterApplicationQuitCallback(VRMeetingAppLifeCyclePriority priority, Callback callbackFunction)
        {
            if (priority == VRMeetingAppLifeCyclePriority.Size)
            {
                Debug.LogError("[VRMeetingAppLifeCycleManager::RegisterApplicationPauseCallback] Size is not a valid priority level.");
                return;
            }
            if (applicationQuitCallbackTable == null)
            {
                applicationQuitCallbackTable = new Dictionary<int, Callback>();
            }

            // As with pause callbacks, a level that is already taken keeps its first callback and
            // the new one is rejected.
            if (applicationQuitCallbackTable.ContainsKey((int)priority) == false)
            {
                Debug.Log("[VRMeetingAppLifeCycleManager::RegisterApplicationPauseCallback] Register application-quit callback successfully: " + priority.ToString());
                applicationQuitCallbackTable.Add((int)priority, callbackFunction);
            }
            else
            {
                Debug.LogError("[VRMeetingAppLifeCycleManager::RegisterApplicationPauseCallback] Register application-quit callback failed bacause the key already exists: " + priority.ToString());
            }
        }

        /// <summary>Unregister application quit callback.</summary>
        /// <param name="priority">The priority to process application quit callback.</param>
        /// <param name="callbackFunction">Callback function to process OnApplicationQuit.</param>
        public void UnregisterApplicationQuitCallback(VRMeetingAppLifeCyclePriority priority, Callback callbackFunction)
        {
            if (priority == VRMeetingAppLifeCyclePriority.Size)
            {
                Debug.LogError("[VRMeetingAppLifeCycleManager::UnregisterApplicationQuitCallback] Size is not a valid priority level.");
                return;
            }
            if (applicationQuitCallbackTable == null)
            {
                return;
            }

            if (applicationQuitCallbackTable.ContainsKey((int)priority) == true)
            {
                // Like the pause version, this removes the entry at the priority without comparing
                // it to callbackFunction.
                applicationQuitCallbackTable.Remove((int)priority);
                Debug.Log("[VRMeetingAppLifeCycleManager::UnregisterApplicationPauseCallback] Unregister application-quit callback successfully: " + priority.ToString());
            }
            else
            {
                Debug.Log("[VRMeetingAppLifeCycleManager::UnregisterApplicationPauseCallback] Unregister application-quit callback failed (key not found): " + priority.ToString());
            }
        }

        /// <summary>
        /// Unity calls this with true when the app pauses and false when it resumes. Nothing runs
        /// until at least one pause callback has been registered.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus)
        {
            if (applicationPauseCallbackTable == null)
            {
                return;
            }

            if (pauseStatus)
            {
                // When Application Pause, process callback by priority in descending order.
                for (int i = (int)VRMeetingAppLifeCyclePriority.Size - 1; i >= 0; i--)
                {
                    Callback<bool> theCallback;
                    // Descending walk: if Size were 3, levels 2, 1 and 0 would run in that order.
                    // Each level with no callback is logged as an error here.
                    if (applicationPauseCallbackTable.TryGetValue(i, out theCallback))
                    {
                        Debug.Log("[VRMeetingAppLifeCycleManager::OnApplicationPause] Invoke callback at priority: " + i.ToString());
                        theCallback(pauseStatus);
                    }
                    else
                    {
                        Debug.LogError("[VRMeetingAppLifeCycleManager::OnApplicationPause] Can't find the callback to invoke at priority: " + i.ToString());
                    }
                }
            }
            else
            {
                // When Application Resume, process callback by priority in ascending order.
                for (int i = 0; i < (int)VRMeetingAppLifeCyclePriority.Size; i++)
                {
                    Callback<bool> theCallback;
                    // The ascending walk reverses the pause order, so the level paused last is
                    // resumed first. Empty levels are logged only at info level here.
                    if (applicationPauseCallbackTable.TryGetValue(i, out theCallback))
                    {
                        Debug.Log("[VRMeetingAppLifeCycleManager::OnApplicationPause] Invoke callback at priority: " + i.ToString());
                        theCallback(pauseStatus);
                    }
                    else
                    {
                        Debug.Log("[VRMeetingAppLifeCycleManager::OnApplicationPause] No callback to invoke at priority: " + i.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Unity sends this before the app exits. Callbacks run in the same high-to-low order as on
        /// pause.
        /// </summary>
        private void OnApplicationQuit()
        {
            if (applicationQuitCallbackTable == null)
            {
                return;
            }

            // When Application Quit, process callback by priority in descending order.
            for (int i = (int)VRMeetingAppLifeCyclePriority.Size - 1; i >= 0; i--)
            {
                Callback theCallback;
                // Levels without a quit callback are skipped and noted in the log.
                if (applicationQuitCallbackTable.TryGetValue(i, out theCallback))
                {
                    Debug.Log("[VRMeetingAppLifeCycleManager::OnApplicationQuit] Invoke callback at priority: " + i.ToString());
                    theCallback();
                }
                else
                {
                    Debug.Log("[VRMeetingAppLifeCycleManager::OnApplicationQuit] No callback to invoke at priority: " + i.ToString());
                }
            }
        }
    }
}
