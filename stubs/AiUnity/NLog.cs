// Stand-in for AiUnity NLog. The app's configuration (NLog.xml, shipped with the app and copied beside the build) names
// the targets and the rules: a logger writes each message at or above a rule's level to that rule's targets, a File
// target appending the laid-out line to its file (made when missing; emptied at the start when deleteOldFileOnStartup
// says so), a Console target to the console. Nothing goes through Debug, which the app's log handler feeds back into
// its logger. The configuration is read when the app asks for a logger (it does once, at its start).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace AiUnity.NLog.Core
{
    internal enum NLogLevel { Trace, Debug, Info, Warn, Error, Fatal }

    internal class NLogTarget
    {
        private static readonly Dictionary<string, object> fileLocks = new Dictionary<string, object>();
        private readonly string type, fileName, layout;

        internal NLogTarget(XElement config)
        {
            type = (string)config.Attributes().FirstOrDefault(a => a.Name.LocalName == "type") ?? "File";
            layout = (string)config.Attribute("layout") ?? "${longdate} ${level} ${logger} ${message}";
            fileName = Render((string)config.Attribute("fileName") ?? "", null, null, NLogLevel.Trace);
            if (type == "File" && (string)config.Attribute("deleteOldFileOnStartup") == "true" && File.Exists(fileName))
            {
                lock (FileLock()) File.Delete(fileName);
            }
        }

        private object FileLock()
        {
            lock (fileLocks)
            {
                if (!fileLocks.TryGetValue(fileName, out object fileLock)) fileLocks[fileName] = fileLock = new object();
                return fileLock;
            }
        }

        private static string Render(string text, string logger, string message, NLogLevel level)
        {
            return text.Replace("${persistentDataPath}", Application.persistentDataPath)
                .Replace("${longdate}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.ffff"))
                .Replace("${level}", level.ToString()).Replace("${logger}", logger).Replace("${message}", message);
        }

        internal void Write(string logger, NLogLevel level, string message)
        {
            string line = Render(layout, logger, message, level) + Environment.NewLine;
            if (type == "Console")
            {
                Console.Write(line);
                return;
            }
            lock (FileLock())
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                    File.AppendAllText(fileName, line);
                }
                catch (IOException)
                {
                    // the line is lost, as a full disk loses it
                }
            }
        }
    }

    internal class NLogRule
    {
        private readonly string namePattern;
        internal readonly NLogLevel MinLevel;
        internal readonly List<NLogTarget> Targets;

        internal NLogRule(XElement config, Dictionary<string, NLogTarget> targets)
        {
            namePattern = (string)config.Attribute("name") ?? "*";
            MinLevel = Enum.TryParse((string)config.Attribute("minlevel"), true, out NLogLevel level) ? level : NLogLevel.Trace;
            Targets = ((string)config.Attribute("writeTo") ?? "").Split(',').Select(n => n.Trim())
                .Where(targets.ContainsKey).Select(n => targets[n]).ToList();
        }

        internal bool Matches(string logger)
        {
            return namePattern.EndsWith("*") ? logger.StartsWith(namePattern.TrimEnd('*'), StringComparison.Ordinal) : logger == namePattern;
        }
    }

    public class NLogger
    {
        private readonly List<NLogRule> rules;

        public string Name { get; }

        public NLogger(string name) : this(name, new List<NLogRule>()) { }

        internal NLogger(string name, List<NLogRule> rules)
        {
            Name = name;
            this.rules = rules.Where(r => r.Matches(name)).ToList();
        }

        private void Write(NLogLevel level, object message)
        {
            foreach (NLogRule rule in rules.Where(r => level >= r.MinLevel))
            {
                rule.Targets.ForEach(target => target.Write(Name, level, Convert.ToString(message)));
            }
        }

        public void Trace(object message) { Write(NLogLevel.Trace, message); }
        public void Info(object message) { Write(NLogLevel.Info, message); }
        public void Warn(object message) { Write(NLogLevel.Warn, message); }
        public void Error(object message) { Write(NLogLevel.Error, message); }
        public void Fatal(object message) { Write(NLogLevel.Fatal, message); }

        public void Assert(bool condition, object message)
        {
            if (!condition) Write(NLogLevel.Error, "Assertion failed: " + message);
        }
    }

    public class NLogManager
    {
        public static NLogManager Instance { get; } = new NLogManager();

        // The configuration file read: the app's, beside the build.
        private static readonly string ConfigFile = Path.Combine(AppContext.BaseDirectory, "NLog.xml");

        public NLogger GetLogger(object context)
        {
            return GetLogger(context == null ? "Default" : context.GetType().FullName);
        }

        public NLogger GetLogger(string name) { return new NLogger(name, ReadRules()); }

        // The configuration's rules with their targets; none without a configuration file.
        private static List<NLogRule> ReadRules()
        {
            if (!File.Exists(ConfigFile))
            {
                return new List<NLogRule>();
            }
            XElement config = XDocument.Load(ConfigFile).Root;
            var targets = config.Elements("targets").Elements("target").ToDictionary(t => (string)t.Attribute("name"), t => new NLogTarget(t));
            return config.Elements("rules").Elements("logger").Select(r => new NLogRule(r, targets)).ToList();
        }
    }
}

namespace AiUnity.Common.Patterns { internal static class PatternsPlaceholder { } }
namespace AiUnity.NLog.CSharpUnityWrapper.Handlers { internal static class HandlersPlaceholder { } }
namespace AiUnity.NLog.Core.Filters { internal static class FiltersPlaceholder { } }
namespace AiUnity.NLog.Core.Targets { internal static class TargetsPlaceholder { } }
namespace AiUnity.NLog.Core.Layouts { internal static class LayoutsPlaceholder { } }
namespace AiUnity.NLog.Core.Targets.Wrappers { internal static class WrappersPlaceholder { } }
namespace AiUnity.NLog.Core.Config { internal static class ConfigPlaceholder { } }
