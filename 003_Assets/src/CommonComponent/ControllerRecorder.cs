/*
 * Records the head-mounted display's position and rotation and those of both controllers over a
 * sliding time window, then plays them back on spawned copies of prefab models.
 * ControllerRecordManager is the entry point. Start attaches a ControllerRecorder to the same
 * object, and RecordInit begins sampling. Update adds one sample per frame while StartRecord is
 * set, and StopRecord marks the end. ReplayInit turns the samples into animation curves and spawns
 * the models, and Replay is then called each frame until it returns false. The recorder keeps one
 * queue per device, and the queues stay the same length because every sample and every trim
 * touches all three together.
 */
using System.Collections; 
using System.Collections.Generic;
using UnityEngine;

namespace CommonComponent
{
    public class ControllerRecordManager : MonoBehaviour {
        uint majorVersion = 1;
        uint minorVersion;
        uint debugVersion;

        /// <summary>
        /// Length in seconds of the window kept; older samples are dropped while recording, and
        /// ReplayInit uses it to choose where playback starts.
        /// </summary>
        public float RecordLengthOfTime = 60.0f;
        /// <summary>
        /// Multiplier on Time.deltaTime in Replay(); a value of 2 plays back at double speed.
        /// </summary>
        public float PlaybackSpeed = 1.0f;
        float StartTime;
        float timer;

        public bool StartRecord = false;

        ControllerRecorder controllerRecorder;
        /// <summary>
        /// Prefabs that ControllerReplayInit clones; Controller is cloned twice, once for each
        /// hand, and the Body copy follows the head.
        /// </summary>
        public GameObject Hmd;
        public GameObject Controller;
        public GameObject Body;

        float EndTime;
        bool replay;
        /// <summary>
        /// True only once ReplayInit has run and the recorder has spawned its models; it turns
        /// false again when Replay reaches the end, because the replay flag is cleared.
        /// </summary>
        public bool replayInitDone { get { return replay && controllerRecorder.ReplayInitDone; } }

        static private ControllerRecordManager recordMgr;
        /// <summary>
        /// Finds the first ControllerRecordManager in the scene on first use and caches it; Unity's
        /// overloaded null check also makes it search again once the cached object is destroyed.
        /// </summary>
        static public ControllerRecordManager instance
        {
            get
            {
                if (!recordMgr)
                {
                    recordMgr = FindObjectOfType(typeof(ControllerRecordManager)) as ControllerRecordManager;
                }
                return recordMgr;
            }
        }
        // Use this for initialization
        void Start () {
            Debug.Log(string.Format("AudioManager version V{0}.{1}.{2}", majorVersion, minorVersion, debugVersion));
            // The recorder exists only after Start has run, so RecordInit, ReplayInit and the
            // Replay methods must not be called before it.
            controllerRecorder = gameObject.AddComponent<ControllerRecorder>();
        }

       /// <summary>
       /// Sets the clock origin and replaces the recorder's queues, so each call starts a fresh
       /// recording and discards any earlier one.
       /// </summary>
       public void RecordInit()
        {
            StartRecord = true;
            StartTime = Time.time;
            controllerRecorder.ControllerRecorderInit(StartTime, RecordLengthOfTime);
        }

        public void StopRecord()
        {
            StartRecord = false;
            EndTime = Time.time;
        }

       public bool ReplayInit()
        {
            replay = true;
            StartRecord = false;
            // Playback time is measured from StartTime, and this picks roughly where the kept
            // window begins. For example, recording from 10 s to 100 s with a 60 s window gives
            // 100 - 10 - 60 = 30. A 40 s recording gives -20, which is clamped to 0.
            timer = EndTime - StartTime - RecordLengthOfTime;
            timer = timer < 0 ? 0 : timer;
            return controllerRecorder.ControllerReplayInit();
        }

        /// <summary>
        /// Poses the models at the internal timer, then advances it by scaled frame time; it
        /// returns false, and clears the replay flag, once the timer passes the last recorded
        /// sample.
        /// </summary>
        public bool Replay()
        {
            if(!controllerRecorder.ControllerReplay(timer))
            {
                Debug.Log("ReplayEnd!!!");
                replay = false;
                return false;
            }

            timer += Time.deltaTime * PlaybackSpeed;

            return true;
        }

        /// <summary>
        /// Same as Replay(), but at a time the caller supplies, measured from StartTime, and
        /// without moving the internal timer, so a caller can scrub or hold a frame.
        /// </summary>
        public bool Replay(float time)
        {
            if (!controllerRecorder.ControllerReplay(time))
            {
                Debug.Log("ReplayEnd!!!");
                replay = false;
                return false;
            }

            return true;
        }

        public void ReplayEnd()
        {
            controllerRecorder.ControllerReplayEnd();
        }

        private void Update()
        {
            if (StartRecord)
            {
                controllerRecorder.FillObjectTransInfo();
            }
        }
    }



    /// <summary>
    /// One sample: world position, Euler angles in degrees, and seconds since recording started.
    /// </summary>
    public class ControllerTransfromInfo
    {
        public Vector3 pos;
        public Vector3 rot;
        public float time;
    }

    /// <summary>
    /// Six curves per device, one per position axis and one per Euler angle, covering stTime to
    /// edTime.
    /// </summary>
    public class ControllerTransAnimation
    {
        public float stTime;
        public float edTime;
        public AnimationCurve posx;
        public AnimationCurve posy;
        public AnimationCurve posz;

        public AnimationCurve rotx;
        public AnimationCurve roty;
        public AnimationCurve rotz;
    }

    public class ControllerRecorder : MonoBehaviour
    {
        public Queue<ControllerTransfromInfo> LeftTransInfo;
        public Queue<ControllerTransfromInfo> RightTransInfo;
        public Queue<ControllerTransfromInfo> HmdTransInfo;

        float StartTime;
        float EndTime;

        public bool ReplayInitDone;
        float _recordTime;

        ControllerTransAnimation LeftAnim;
        ControllerTransAnimation RightAnim;
        ControllerTransAnimation HmdAnim;

        public GameObject _leftModel;
        public GameObject _rightModel;
        public GameObject _hmdModel;
        public GameObject _bodyModel;

        public void ControllerRecorderInit(float startTime, float recordTime)
        {
            StartTime = startTime;
            _recordTime = recordTime;
            ReplayInitDone = false;

            LeftTransInfo = new Queue<ControllerTransfromInfo>();
            RightTransInfo = new Queue<ControllerTransfromInfo>();
            HmdTransInfo = new Queue<ControllerTransfromInfo>();
        }

        public void FillObjectTransInfo()
        {
            // Seconds since RecordInit; the same value stamps all three samples so their curves
            // share key times.
            float timer = Time.time - StartTime;

            ControllerTransfromInfo info_left = new ControllerTransfromInfo();
            ControllerTransfromInfo info_right = new ControllerTransfromInfo();
            ControllerTransfromInfo info_hmd = new ControllerTransfromInfo();

            // Uses the tracked object's transform when one exists, otherwise the manager's own
            // transform.
            Transform corf_left = VRSystem.instance.LeftControllerManager.ControllerObj == null ? VRSystem.instance.LeftControllerManager.transform : VRSystem.instance.LeftControllerManager.ControllerObj.transform;
            Transform corf_right = VRSystem.instance.RightControllerManager.ControllerObj == null ? VRSystem.instance.RightControllerManager.transform : VRSystem.instance.RightControllerManager.ControllerObj.transform;
            Transform corf_hmd = VRSystem.instance.HmdManager.CameraHeadObj == null ? VRSystem.instance.HmdManager.transform : VRSystem.instance.HmdManager.CameraHeadObj.transform;
            info_left.pos = corf_left.position;
            info_right.pos = corf_right.position;
            info_hmd.pos = corf_hmd.position;

            info_left.rot = corf_left.eulerAngles;
            info_right.rot = corf_right.eulerAngles;
            info_hmd.rot = corf_hmd.eulerAngles;

            info_left.time = timer;
            info_right.time = timer;
            info_hmd.time = timer;

            LeftTransInfo.Enqueue(info_left);
            RightTransInfo.Enqueue(info_right);
            HmdTransInfo.Enqueue(info_hmd);

            // Compares the newest time with the oldest head sample and drops at most one entry
            // from each queue per call. Since one sample is added per call, the queue length stops
            // growing once the span exceeds _recordTime.
            if (timer - HmdTransInfo.Peek().time > _recordTime)
            {
                LeftTransInfo.Dequeue();
                RightTransInfo.Dequeue();
                HmdTransInfo.Dequeue();
            }
        }

        public bool ControllerReplayInit()
        {
            if (LeftTransInfo == null || RightTransInfo == null || HmdTransInfo == null)
            {
                Debug.LogError("You must record something!!!");
                return false;
            }
            ReplayInitDone = false;

            LeftAnim = new ControllerTransAnimation();
            RightAnim = new ControllerTransAnimation();
            HmdAnim = new ControllerTransAnimation();

            // Each conversion needs at least one sample, because ObjectTransToAnimation reads
            // transInfo[0].
            LeftAnim = ObjectTransToAnimation(LeftTransInfo.ToArray());
            RightAnim = ObjectTransToAnimation(RightTransInfo.ToArray());
            HmdAnim = ObjectTransToAnimation(HmdTransInfo.ToArray());

            _leftModel = Instantiate(ControllerRecordManager.instance.Controller);
            _rightModel = Instantiate(ControllerRecordManager.instance.Controller);
            _hmdModel = Instantiate(ControllerRecordManager.instance.Hmd);
            _bodyModel = Instantiate(ControllerRecordManager.instance.Body);

            ReplayInitDone = true;
            return true;
        }

        public ControllerTransAnimation ObjectTransToAnimation(ControllerTransfromInfo[] transInfo)
        {
            // Six key arrays: indexes 0 to 2 hold x, y and z position, and indexes 3 to 5 hold x,
            // y and z rotation.
            Keyframe[][] keys = new Keyframe[6][];

            for (int i = 0; i < 6; i++)
            {
                keys[i] = new Keyframe[transInfo.Length];
            }

            for (int i = 0; i < transInfo.Length; i++)
            {
                float time = transInfo[i].time;
                keys[0][i] = new Keyframe(time, transInfo[i].pos.x);
                keys[1][i] = new Keyframe(time, transInfo[i].pos.y);
                keys[2][i] = new Keyframe(time, transInfo[i].pos.z);
            }

            // Running offsets, in multiples of 360, added to each raw Euler angle so the rotation
            // curves never jump across the 0/360 wrap, which would make interpolation spin the
            // long way round.
            float ry = 0;
            float rx = 0;
            float rz = 0;

            for(int i = 0; i < transInfo.Length; i ++)
            {
                float time = transInfo[i].time;
                
                if(i> 0)
                {
                    // When the unwrapped angle differs from the previous key by more than 180
                    // degrees, the offset moves one turn toward it. For example, with a previous
                    // key of 350 and a raw value of 5, 350 - 5 = 345 > 0, so rx becomes 360 and
                    // the key is 365 instead of 5.
                    if(Mathf.Abs(keys[3][i-1].value - (transInfo[i].rot.x + rx))>180)
                    {
                        rx = keys[3][i - 1].value - (transInfo[i].rot.x + rx) > 0 ? rx += 360 : rx -= 360;
                    }
                    float rotx = transInfo[i].rot.x + rx;
                    if (Mathf.Abs(keys[4][i - 1].value - (transInfo[i].rot.y + ry)) > 180)
                    {
                        ry = keys[4][i - 1].value - (transInfo[i].rot.y + ry) > 0 ? ry += 360 : ry -= 360;
                    }
                    float roty = transInfo[i].rot.y + ry;
                    if (Mathf.Abs(keys[5][i - 1].value - (transInfo[i].rot.z + rz)) > 180)
                    {
                        rz = keys[5][i - 1].value - (transInfo[i].rot.z + rz) > 0 ? rz += 360 : rz -= 360;
                    }
                    float rotz = transInfo[i].rot.z + rz;

                    keys[3][i] = new Keyframe(time, rotx);
                    keys[4][i] = new Keyframe(time, roty);
                    keys[5][i] = new Keyframe(time, rotz);
                }
                else
                {
                    keys[3][i] = new Keyframe(time, transInfo[i].rot.x);
                    keys[4][i] = new Keyframe(time, transInfo[i].rot.y);
                    keys[5][i] = new Keyframe(time, transInfo[i].rot.z);
                }
                
            }

            ControllerTransAnimation newAnim = new ControllerTransAnimation();

            newAnim.posx = new AnimationCurve(keys[0]);
            newAnim.posy = new AnimationCurve(keys[1]);
            newAnim.posz = new AnimationCurve(keys[2]);
            newAnim.rotx = new AnimationCurve(keys[3]);
            newAnim.roty = new AnimationCurve(keys[4]);
            newAnim.rotz = new AnimationCurve(keys[5]);
            // Both ends come from the first and last samples, so the input must be in time order,
            // as the queues deliver it.
            newAnim.stTime = transInfo[0].time;
            newAnim.edTime = transInfo[transInfo.Length - 1].time;

            return newAnim;
        }

        public bool ControllerReplay(float timer)
        {
            // Only the head curve's end time is checked; all three devices share key times, so
            // they end together.
            if(HmdAnim.edTime < timer)
            {
                ControllerReplayEnd();
                return false;
            }

            _leftModel.transform.position = new Vector3(LeftAnim.posx.Evaluate(timer), LeftAnim.posy.Evaluate(timer), LeftAnim.posz.Evaluate(timer));
            _leftModel.transform.eulerAngles = new Vector3(LeftAnim.rotx.Evaluate(timer), LeftAnim.roty.Evaluate(timer), LeftAnim.rotz.Evaluate(timer));

            _rightModel.transform.position = new Vector3(RightAnim.posx.Evaluate(timer), RightAnim.posy.Evaluate(timer), RightAnim.posz.Evaluate(timer));
            _rightModel.transform.eulerAngles = new Vector3(RightAnim.rotx.Evaluate(timer), RightAnim.roty.Evaluate(timer), RightAnim.rotz.Evaluate(timer));

            _hmdModel.transform.position = new Vector3(HmdAnim.posx.Evaluate(timer), HmdAnim.posy.Evaluate(timer), HmdAnim.posz.Evaluate(timer));
            _hmdModel.transform.eulerAngles = new Vector3(HmdAnim.rotx.Evaluate(timer), HmdAnim.roty.Evaluate(timer), HmdAnim.rotz.Evaluate(timer));

            _bodyModel.transform.position = _hmdModel.transform.position;
            // The body takes the head's position and only its yaw, so it stays upright while the
            // head tilts.
            _bodyModel.transform.eulerAngles = new Vector3(0, _hmdModel.transform.eulerAngles.y, 0);
            return true;
        }

        /// <summary>
        /// Destroys the clones made by ControllerReplayInit; the curves and queues remain, so
        /// ReplayInit can run again without re-recording.
        /// </summary>
        public void ControllerReplayEnd()
        {
            Destroy(_leftModel);
            Destroy(_rightModel);
            Destroy(_hmdModel);
            Destroy(_bodyModel);
        }
    }
}
