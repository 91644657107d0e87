/*
 * Reference-counts requests to cover the player's view, either with ScreenFader components on
 * every eye camera or with a logo cube box, and uncovers the view once the matching release calls
 * bring a kind's count to zero. AddScreenFader counts a request and pushes its showLogo flag on a
 * stack; only the first outstanding request starts WaitCamerasAndAddScreenFaderCoroutine, which
 * waits for all eye cameras, adds and starts the faders, then runs the queued callbacks.
 * FadeFromTextureToScreen pops the most recent flag and fades the camera faders out, at once or
 * after the pending add coroutine finishes, or hides the cube. When a CameraRigBuiltEvent arrives,
 * faders are re-added to the new cameras while a camera request is still outstanding, and the cube
 * box is moved onto the rig.
 */
using CommonComponent;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.ScreenFader3D;

namespace VRMeeting {

    /// <summary>
    /// VRMeetingScreenFaderManager
    /// </summary>
    public class VRMeetingScreenFaderManager : MonoBehaviour {

        /// <summary>
        /// Cache for the instance getter, filled on first access by a scene search.
        /// </summary>
        private static VRMeetingScreenFaderManager screenFaderManager;

        /// <summary>
        /// Gets the screen fader count.
        /// </summary>
        public int ScreenFaderCount { get { return screenFaderCount; } }

        /// <summary>
        /// Singleton VRMeetingScreenFaderManager
        /// </summary>
        /// <value></value>
        public static VRMeetingScreenFaderManager instance {
            // Searches the scene only while the cache is empty or destroyed; if no manager exists
            // it logs an error and returns null.
            get {
                if (!screenFaderManager) {
                    screenFaderManager = FindObjectOfType(typeof(VRMeetingScreenFaderManager)) as VRMeetingScreenFaderManager;
                    if (!screenFaderManager) {
                        Debug.LogError("There need to be one active VRMeetingScreenFaderManager script on a GameObject in your scene.");
                    }
                }

                return screenFaderManager;
            }
        }

        /// <summary>
        /// One flag per outstanding request, in push order; each release pops the newest flag
        /// whichever caller made it, so the kind released is the kind most recently added.
        /// </summary>
        private Stack<bool> showLogoStack = new Stack<bool>();

        // [Store all screenfaders]
        List<ScreenFader> faders = new List<ScreenFader>();

        // [Black or Logo Cubebox]
        [SerializeField] private GameObject logoCubeboxPrefab;
        [SerializeField] private GameObject blackCubeboxPrefab;
        /// <summary>
        /// Created on the first ShowLogoCube, parented to this manager and reused afterwards; the
        /// component reference stays null if the prefab lacks ScreenFaderCubeBox.
        /// </summary>
        private GameObject screenFaderCubeboxObject;
        private ScreenFaderCubeBox screenFaderCubeBox;

        // Records the current number of ScreenFader calls
        private int screenFaderCount = 0;
        /// <summary>
        /// Only the last AddScreenFader call's fade-in value is kept, and OnCameraRigBuilt reuses
        /// it when rebuilding faders.
        /// </summary>
        private float fadeInDuration = 0;

        /// <summary>
        /// Non-null exactly while the wait-and-add coroutine is running; AddScreenFader,
        /// FadeFromTextureToScreen and RemoveScreenFaderCoroutine all use it as a "still adding"
        /// flag.
        /// </summary>
        private IEnumerator addScreenFaderCoroutine = null;
        private IEnumerator removeScreenFaderCoroutine = null;

        /// <summary>
        /// Callbacks waiting for the running add coroutine; it invokes them once it has finished
        /// adding faders.
        /// </summary>
        private Action onScreenFaderAddedCallbacks = null;

        // Debug.Log maintainance
        private int cameraScreenFaderCount = 0;
        /// <summary>
        /// Split of screenFaderCount by kind; FadeFromTextureToScreen uses these to decide whether
        /// the cameras or the cube are uncovered.
        /// </summary>
        private int cubeBoxScreenFaderCount = 0;

        public bool IsPortalCalledFader = false;

        private void Awake()
        {
            blackCubeboxPrefab = null;
        }

        private void OnEnable()
        {
            // Subscription is paired with OnDisable, so a disabled manager ignores rig rebuilds.
            EventBus.StartListeningEvent<CameraRigBuiltEvent>(OnCameraRigBuilt);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<CameraRigBuiltEvent>(OnCameraRigBuilt);
        }

        private void LateUpdate()
        {
            // Run in LateUpdate so the cube box follows the rig after this frame's Update
            // movement.
            if(screenFaderCubeBox != null)
            {
                screenFaderCubeBox.UpdateToFollowCameraRig();
            }
        }

        private void ShowLogoCube()
        {
            Debug.Log("[VRMeetingScreenFaderManager::ShowLogoCube]");

            if(screenFaderCubeboxObject == null)
            {
                // Instantiated once; later calls only show the existing cube again.
                screenFaderCubeboxObject = Instantiate(logoCubeboxPrefab);
                screenFaderCubeboxObject.transform.SetParent(transform);
                screenFaderCubeBox = screenFaderCubeboxObject.GetComponent<ScreenFaderCubeBox>();
            }
            if(screenFaderCubeBox != null)
            {
                // Showing and hiding both use the same 0.5 duration.
                screenFaderCubeBox.Show(0.5f);
            }
        }

        private void HideLogoCube()
        {
            Debug.Log("[VRMeetingScreenFaderManager::HideLogoCube]");

            if (screenFaderCubeBox != null)
            {
                screenFaderCubeBox.Hide(0.5f);
            }
        }

        private bool CheckAllCamerasCreated()
        {
            // Returns true for an empty eye array and false while any eye slot is still null.
            for(int i = 0; i < VRSystem.instance.HmdManager.CameraEyeObjs.Length; i++)
            {
                if(VRSystem.instance.HmdManager.CameraEyeObjs[i] == null)
                {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Call add fader coroutine
        /// </summary>
        /// <param name="caller"></param>
        /// <param name="fadeOutDuration"></param>
        /// <param name="fadeInDuration"></param>
        /// <param name="showLogo"></param>
        public void AddScreenFader(UnityEngine.Object caller, float fadeOutDuration, float fadeInDuration, bool showLogo=false, Action onScreenFaderAddedCallback=null)
        {
            // Increase the number of calls to the current ScreenFader
            screenFaderCount++;

            // log screen fader TexOrLogo
            showLogoStack.Push(showLogo);
            // The per-kind counters mirror the pushed flag so a release can undo exactly this
            // increment.
            if(showLogo == true)
            {
                cubeBoxScreenFaderCount++;
            }
            else
            {
                cameraScreenFaderCount++;
            }

            // Debug.Log
            Debug.Log("[VRMeetingScreenFaderManager::AddScreenFader] screenFaderCount: " + screenFaderCount + ", cubeBoxScreenFaderCount: " + cubeBoxScreenFaderCount + ", cameraScreenFaderCount: " + cameraScreenFaderCount + ", caller: " + caller);
            this.fadeInDuration = fadeInDuration;

            // A count above one means the view is already covered; the new callback runs at once
            // if the faders are in place, or joins the queue if the add coroutine is still
            // waiting. Example: the first call sets the count to 1 and starts the coroutine; a
            // second call during the wait sets it to 2 and its callback is queued.
            if (screenFaderCount > 1)
            {
                // 已經有人在呼叫，略過不處理
                Debug.Log("[VRMeetingScreenFaderManager::AddScreenFader] make the screen sleep to NeverSleep");
                Screen.sleepTimeout = SleepTimeout.NeverSleep;

                if (addScreenFaderCoroutine == null)
                {
                    if(onScreenFaderAddedCallback != null)
                    {
                        onScreenFaderAddedCallback();
                    }
                }
                else
                {
                    onScreenFaderAddedCallbacks += onScreenFaderAddedCallback;
                    
                }
                return;
            }
            else if(screenFaderCount < 1)
            {
                Debug.Log("[VRMeetingScreenFaderManager::AddScreenFader] make the screen sleep to SystemSetting");
                // The count is below one only if it was negative before this increment; the
                // request is logged as an error and nothing is started.
                Screen.sleepTimeout = SleepTimeout.SystemSetting;

                // Exception:
                Debug.LogError("[VRMeetingScreenFaderManager::AddScreenFader] screenFaderCount number is incorrect: " + screenFaderCount + ", caller: " + caller);
                return;
            }
            else if (addScreenFaderCoroutine != null)
            {
                // The old coroutine's queued callbacks are folded into the new callback before the
                // old coroutine is stopped, because the new coroutine overwrites the queue when it
                // starts.
                onScreenFaderAddedCallback += onScreenFaderAddedCallbacks; 

                StopCoroutine(addScreenFaderCoroutine);
            }

            // A pending removal is stopped so that it cannot fade out the faders this new request
            // is about to add.
            if(removeScreenFaderCoroutine != null)
            {
                StopCoroutine(removeScreenFaderCoroutine);
            }

            // The enumerator is stored before starting so that StopCoroutine and the null checks
            // elsewhere refer to this run.
            addScreenFaderCoroutine = WaitCamerasAndAddScreenFaderCoroutine(fadeOutDuration, fadeInDuration, showLogo, onScreenFaderAddedCallback);
            StartCoroutine(addScreenFaderCoroutine);
        }

        /// <summary>
        /// Add ScreenFader to the camera
        /// </summary>
        /// <param name="caller"></param>
        /// <param name="fadeOutDuration"></param>
        /// <returns></returns>
        public IEnumerator AddScreenFaderCoroutine(UnityEngine.Object caller, float fadeOutDuration, float fadeInDuration, bool showLogo = false)
        {
            // On the camera path the coroutine waits, one frame at a time, until AddScreenFader
            // reports the faders are added; if faders are already up the callback runs
            // synchronously and the loop never yields.
            if (showLogo == false)
            {
                bool isScreenFaderAdded = false;
                AddScreenFader(caller, fadeOutDuration, fadeInDuration, showLogo, () =>
                {
                    isScreenFaderAdded = true;
                } );

                while(isScreenFaderAdded == false)
                {
                    yield return null;
                }
            }
            else
            {
                // Increase the number of calls to the current ScreenFader
                screenFaderCount++;

                // log screen fader TexOrLogo
                showLogoStack.Push(showLogo);
                // The logo path repeats AddScreenFader's bookkeeping and shows the cube directly,
                // without the add coroutine or any sleep-timeout change.
                if(showLogo == true)
                {
                    cubeBoxScreenFaderCount++;

                }
                else
                {
                    cameraScreenFaderCount++;
                }

                // Debug.Log
                Debug.Log($"[VRMeetingScreenFaderManager::AddScreenFaderCoroutine] screenFaderCount: {screenFaderCount}, cubeBoxScreenFaderCount: {cubeBoxScreenFaderCount}, cameraScreenFaderCount: {cameraScreenFaderCount}, caller: {caller}");

                // show logo cube
                ShowLogoCube();

            }
        }

        private IEnumerator WaitCamerasAndAddScreenFaderCoroutine(float fadeOutDuration, float fadeInDuration, bool showLogo = false, Action onScreenFaderAddedCallback = null)
        {
            // Replaces the queue with the passed callback, which AddScreenFader and
            // OnCameraRigBuilt have already combined with any earlier pending callbacks.
            onScreenFaderAddedCallbacks = onScreenFaderAddedCallback;

            if (showLogo == false)
            {
                // Leftover faders are destroyed first so the eye cameras never carry two faders at
                // once.
                if (faders.Count != 0)
                {
                    ClearFaders();
                }

                // Eye camera objects can still be null while the rig is being built, so the
                // coroutine polls once per frame.
                while (CheckAllCamerasCreated() == false)
                {
                    Debug.Log("[VRMeetingScreenFaderManager::WaitCamerasAndAddScreenFaderCoroutine] While wait");
                    yield return null;
                }

                for (int i = 0; i < VRSystem.instance.HmdManager.CameraEyeObjs.Length; i++)
                {
                    Debug.Log("[VRMeetingScreenFaderManager::WaitCamerasAndAddScreenFaderCoroutine] Add ScreenFader " + VRSystem.instance.HmdManager.CameraEyeObjs[i].name);
                    var fader = VRSystem.instance.HmdManager.CameraEyeObjs[i].AddComponent<ScreenFader>();
                    if (showLogo)
                    {
                        fader.fadeTexture = Resources.Load("LoadingSkybox/LoadingScreen") as Texture2D;
                        fader.fadeColor = Color.white;
                    }
                    else
                    {
                        fader.fadeColor = Color.black;
                    }
                    fader.fadeOutDuration = fadeOutDuration;
                    fader.fadeInDuration = fadeInDuration;

                    // Each fader starts covering the screen with its own fade-out duration; the
                    // list keeps them for the later fade back.
                    fader.BeginFadeFromScreenToTexture();

                    faders.Add(fader);
                }
            }
            else
            {
                ShowLogoCube();
            }

            // The queued callbacks fire only after every eye camera has its fader or the cube is
            // shown.
            onScreenFaderAddedCallbacks?.Invoke();

            // Clearing the reference marks the add as finished; RemoveScreenFaderCoroutine polls
            // for this.
            addScreenFaderCoroutine = null;
        }

        /// <summary>
        /// Call remove fader coroutine
        /// </summary>
        /// <param name="caller"></param>
        public void FadeFromTextureToScreen(UnityEngine.Object caller)
        {
            // Subtract the number of calls to the current ScreenFader
            screenFaderCount--;

            // Debug.Log
            Debug.Log("[VRMeetingScreenFaderManager::FadeFromTextureToScreen] screenFaderCount: " + screenFaderCount + ", caller: " + caller);

            // The sleep timeout returns to the system setting once no request remains.
            if (screenFaderCount <= 0)
            {
                Debug.Log("[VRMeetingScreenFaderManager::FadeFromTextureToScreen] make the screen sleep to SystemSetting");
                Screen.sleepTimeout = SleepTimeout.SystemSetting;
            }

            // More releases than adds: all counters and the stack are reset so the next add starts
            // from a clean state.
            if (screenFaderCount < 0)
            {
                Debug.LogError("[VRMeetingScreenFaderManager::FadeFromTextureToScreen] screenFaderCount number is incorrect: " + screenFaderCount + ", caller: " + caller + ", force number to 0.");
                screenFaderCount = 0;
                cameraScreenFaderCount = 0;
                cubeBoxScreenFaderCount = 0;
                showLogoStack.Clear();
                return;
            }

            // log screen fader TexOrLogo
            var showLogo = showLogoStack.Pop();
            // The popped flag selects which per-kind counter this release reduces.
            if(showLogo == true)
            {
                cubeBoxScreenFaderCount--;
            }
            else
            {
                cameraScreenFaderCount--;
            }

            // debug
            Debug.Log($"[VRMeetingScreenFaderManager::FadeFromTextureToScreen] cubeBoxScreenFaderCount: {cubeBoxScreenFaderCount}, cameraScreenFaderCount: {cameraScreenFaderCount}");

            // exception control
            if(cubeBoxScreenFaderCount>0 && cameraScreenFaderCount>0)
            {
                // While both kinds are still outstanding nothing is uncovered. Example: adds of
                // camera, cube and camera give camera 2 and cube 1; releasing pops camera, leaving
                // 1 and 1, and the method returns here.
                return;
            }

            if(showLogo == false)
            {
                // fade from camera
                if (cameraScreenFaderCount == 0)
                {
                    // If faders are still being added, the fade-out is deferred until that
                    // coroutine clears its reference, so the faders it adds are not missed.
                    if (addScreenFaderCoroutine != null)
                    { 
                        // add的協程正在執行，等到add結束以後再呼叫的onScreenFaderAdded內呼叫fade to screen
                        removeScreenFaderCoroutine = RemoveScreenFaderCoroutine(showLogo);
                        StartCoroutine(removeScreenFaderCoroutine);
                    }
                    else
                    { 
                        // add流程已經結束，直接移除
                        FadeFromTextureToScreenImmediate();
                    }
                }

            }
            else
            {
                // fade from block or logo cubebox
                if (cubeBoxScreenFaderCount == 0)
                {
                    // The cube is hidden only when the last cube request is released.
                    HideLogoCube();
                }
            }
        }

        private IEnumerator RemoveScreenFaderCoroutine(bool showLogo)
        {
            // Polls once per frame until the running add coroutine has finished.
            while(addScreenFaderCoroutine != null)
            {
                yield return null;
            }

            if(!showLogo)
            {
                // fade from camera
                FadeFromTextureToScreenImmediate();

            }
            else
            {
                // fade from blackCubebox or LogoCubebox
                HideLogoCube();
            }

            // Cleared so later code sees no removal as pending.
            removeScreenFaderCoroutine = null;
        }
        
        private void FadeFromTextureToScreenImmediate()
        {
            // A still-running add is stopped, so its queued callbacks do not run.
            if (addScreenFaderCoroutine != null)
            {
                StopCoroutine(addScreenFaderCoroutine);
                addScreenFaderCoroutine = null;
            }

            if (faders != null)
            {
                foreach (ScreenFader fader in faders)
                {
                    if (fader != null)
                    {
                        // Each fader stops itself on completion and has its component destroyed
                        // fadeInDuration + 1 after that.
                        fader.fadeToScreenCompleteFunc += () =>
                        {
                            fader.StopFadeFromTextureToScreen();
                            Destroy(fader, fader.fadeInDuration + 1f);
                        };
                        fader.BeginFadeFromTextureToScreen();
                    }
                }
                // The list is emptied at once; the faders keep fading and destroy themselves, so a
                // later ClearFaders does not touch them.
                faders.Clear();
            }
        }

        /// <summary>
        /// Destroys the tracked faders without any fade and empties the list.
        /// </summary>
        public void ClearFaders()
        {
            foreach (ScreenFader fader in faders)
            {
                Destroy(fader);
            }
            faders.Clear();
        }

        /// <summary>
        /// On camera rig build event listener.
        /// </summary>
        /// <param name="eventArg">CameraRigBuiltEvent.</param>
        private void OnCameraRigBuilt(CameraRigBuiltEvent eventArg)
        {
            // True if any outstanding request, at any depth in the stack, is a camera request.
            bool showCameraScreenFader = false;

            foreach (var value in showLogoStack)
            {
                if (value == false)
                {
                    showCameraScreenFader = true;
                }
            }

            // Faders are rebuilt on the new rig's cameras with a fade-out of 0, so the view is
            // covered at once, reusing the last fade-in duration.
            if (showCameraScreenFader == true && screenFaderCount  > 0)
            {
                Action pendingCallbacks = null;
                if(addScreenFaderCoroutine != null)
                {
                    // The stopped coroutine's callbacks are carried into the replacement, which
                    // would otherwise drop them when it overwrites the queue.
                    pendingCallbacks = onScreenFaderAddedCallbacks;
                    StopCoroutine(addScreenFaderCoroutine);
                }
                
                addScreenFaderCoroutine = WaitCamerasAndAddScreenFaderCoroutine(0, fadeInDuration, false, pendingCallbacks);
                StartCoroutine(addScreenFaderCoroutine);
            }

            if (screenFaderCubeboxObject != null)
            {
                // The cube box snaps to the new rig root's pose; LateUpdate keeps it following
                // afterwards.
                screenFaderCubeboxObject.transform.position = VRSystem.instance.CameraRigRoot.transform.position;
                screenFaderCubeboxObject.transform.rotation = VRSystem.instance.CameraRigRoot.transform.rotation;
            }
        }
    }
}
