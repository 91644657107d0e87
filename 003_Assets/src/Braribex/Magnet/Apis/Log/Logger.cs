using System;
using System.Collections.Generic;

namespace Braribex.Magnet.Apis.Log
{
    /// <summary>Log of one api class; lines are written as "[Magnet][Class][method] message".</summary>
    public class Logger
    {
        /// <summary>
        /// One logger per type for the whole process. It is locked because loggers are also fetched
        /// from worker threads, as in CommitInBackground.
        /// </summary>
        private static readonly Dictionary<Type, Logger> Instances = new Dictionary<Type, Logger>();

        private readonly string _name;

        private Logger(Type type)
        {
            _name = type != null ? type.Name : "Magnet";
        }

        public static Logger GetInstance(Type type)
        {
            // A null type maps to Logger itself, so lines use the name "Logger". The "Magnet" name
            // is never reached from here.
            Type key = type ?? typeof(Logger);
            lock (Instances)
            {
                if (!Instances.TryGetValue(key, out Logger logger))
                {
                    logger = new Logger(key);
                    Instances.Add(key, logger);
                }
                return logger;
            }
        }

        public void Info(string message, string method = null)
        {
            UnityEngine.Debug.Log(Format(message, method));
        }

        public void Warn(string message, string method = null)
        {
            UnityEngine.Debug.LogWarning(Format(message, method));
        }

        public void Error(string message, string method = null)
        {
            UnityEngine.Debug.LogError(Format(message, method));
        }

        public void Fatal(string message, string method = null)
        {
            // Unity has no fatal level, so this is an error line marked "[Fatal]".
            UnityEngine.Debug.LogError(Format("[Fatal] " + message, method));
        }

        private string Format(string message, string method)
        {
            // For example, "[Magnet][UserEvent][Commit] message", or "[Magnet][UserEvent] message"
            // without a method.
            return string.IsNullOrEmpty(method)
                ? $"[Magnet][{_name}] {message}"
                : $"[Magnet][{_name}][{method}] {message}";
        }
    }
}
