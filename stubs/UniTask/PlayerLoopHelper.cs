// Stand-in for UniTask's PlayerLoopHelper: work that waits for frames runs once a frame on the engine's frame thread.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Cysharp.Threading.Tasks
{
    public enum PlayerLoopTiming
    {
        Initialization = 0, LastInitialization = 1,
        EarlyUpdate = 2, LastEarlyUpdate = 3,
        FixedUpdate = 4, LastFixedUpdate = 5,
        PreUpdate = 6, LastPreUpdate = 7,
        Update = 8, LastUpdate = 9,
        PreLateUpdate = 10, LastPreLateUpdate = 11,
        PostLateUpdate = 12, LastPostLateUpdate = 13,
        TimeUpdate = 14, LastTimeUpdate = 15,
    }

    public interface IPlayerLoopItem
    {
        bool MoveNext();
    }

    public static class PlayerLoopHelper
    {
        static readonly object gate = new object();
        static List<Func<bool>> actions = new List<Func<bool>>();
        static List<Func<bool>> addedActions = new List<Func<bool>>();
        static List<Action> continuations = new List<Action>();
        static List<Action> runningContinuations = new List<Action>();
        static bool armed;
        static int armedAtFrame;

        // The engine's reset ends the run: the work waiting for its frames goes with the objects, as when play mode ends.
        static PlayerLoopHelper()
        {
            UnityEngine.EngineHost.Resetting += () =>
            {
                lock (gate) { actions.Clear(); addedActions.Clear(); continuations.Clear(); armed = false; }
            };
        }

        public static SynchronizationContext UnitySynchronizationContext => UnityEngine.EngineHost.Context;
        public static bool IsMainThread => UnityEngine.EngineHost.IsMainThread;

        public static void AddAction(PlayerLoopTiming timing, IPlayerLoopItem action) => AddAction(action.MoveNext);

        // Runs the action once a frame, from the next frame on, until it returns false.
        public static void AddAction(Func<bool> action)
        {
            lock (gate) addedActions.Add(action);
            Arm();
        }

        // Runs the continuation once, in the next frame.
        public static void AddContinuation(PlayerLoopTiming timing, Action continuation)
        {
            lock (gate) continuations.Add(continuation);
            Arm();
        }

        // Runs the action on the frame thread: at once if already there, else in the next frame.
        internal static void RunOnMainThread(Action action)
        {
            if (IsMainThread) action();
            else AddContinuation(PlayerLoopTiming.Update, action);
        }

        // Seconds of game time (scaled) or of unscaled time, as the engine's Time counts them.
        internal static Func<double> GetClock(bool unscaled)
        {
            if (unscaled) return () => UnityEngine.Time.unscaledTimeAsDouble;
            return () => UnityEngine.Time.timeAsDouble;
        }

        // Asks the engine to call Tick at the start of the next frame. Armed again if the engine was reset meanwhile.
        static void Arm()
        {
            lock (gate)
            {
                int frame = UnityEngine.Time.frameCount;
                if (armed && frame >= armedAtFrame && frame <= armedAtFrame + 1) return;
                armed = true;
                armedAtFrame = frame;
            }
            UnityEngine.EngineHost.RunNextFrame(Tick);
        }

        static void Tick()
        {
            List<Action> conts;
            lock (gate)
            {
                armed = false;
                conts = continuations;
                continuations = runningContinuations;
                runningContinuations = conts;
                if (addedActions.Count > 0)
                {
                    actions.AddRange(addedActions);
                    addedActions.Clear();
                }
            }
            foreach (var c in conts)
            {
                try { c(); }
                catch (Exception ex) { UnityEngine.Debug.LogException(ex); }
            }
            conts.Clear();

            for (int i = 0; i < actions.Count; i++)
            {
                bool keep;
                try { keep = actions[i](); }
                catch (Exception ex) { UnityEngine.Debug.LogException(ex); keep = false; }
                if (!keep) actions[i] = null;
            }
            actions.RemoveAll(a => a == null);

            bool more;
            lock (gate) more = actions.Count > 0 || addedActions.Count > 0 || continuations.Count > 0;
            if (more) Arm();
        }
    }
}
