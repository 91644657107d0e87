// Stand-in for AiUnity NLog: loggers write to the engine's Debug log.
using UnityEngine;

namespace AiUnity.NLog.Core
{
    public class NLogger
    {
        public string Name { get; }

        public NLogger(string name) { Name = name; }

        private string Format(object message) { return "[" + Name + "] " + message; }

        public void Trace(object message) { Debug.Log(Format(message)); }
        public void Info(object message) { Debug.Log(Format(message)); }
        public void Warn(object message) { Debug.LogWarning(Format(message)); }
        public void Error(object message) { Debug.LogError(Format(message)); }
        public void Fatal(object message) { Debug.LogError(Format(message)); }

        public void Assert(bool condition, object message)
        {
            if (!condition) Debug.LogError("Assertion failed: " + Format(message));
        }
    }

    public class NLogManager
    {
        public static NLogManager Instance { get; } = new NLogManager();

        public NLogger GetLogger(object context)
        {
            return new NLogger(context == null ? "Default" : context.GetType().FullName);
        }

        public NLogger GetLogger(string name) { return new NLogger(name); }
    }
}

namespace AiUnity.Common.Patterns { internal static class PatternsPlaceholder { } }
namespace AiUnity.NLog.CSharpUnityWrapper.Handlers { internal static class HandlersPlaceholder { } }
namespace AiUnity.NLog.Core.Filters { internal static class FiltersPlaceholder { } }
namespace AiUnity.NLog.Core.Targets { internal static class TargetsPlaceholder { } }
namespace AiUnity.NLog.Core.Layouts { internal static class LayoutsPlaceholder { } }
namespace AiUnity.NLog.Core.Targets.Wrappers { internal static class WrappersPlaceholder { } }
namespace AiUnity.NLog.Core.Config { internal static class ConfigPlaceholder { } }
