using System;
using System.Collections.Generic;
using System.Linq;

namespace Braribex.Magnet.Apis.Util
{
    /// <summary>
    /// Windows registry access for the platform settings. On Windows it reads and writes the real registry; elsewhere
    /// there is no registry, so keys live in memory for the process (empty at start: nothing is installed).
    /// </summary>
    public static class Win32Registry
    {
        public enum Hive
        {
            ClassesRoot,
            CurrentUser,
            LocalMachine,
            Users,
            CurrentConfig
        }

        public enum View
        {
            Default,
            Registry32,
            Registry64
        }

        public enum KeyPermissionCheck
        {
            Default,
            ReadSubTree,
            ReadWriteSubTree
        }

        public enum ValueKind
        {
            Unknown,
            String,
            ExpandString,
            Binary,
            DWord,
            MultiString,
            QWord,
            None
        }

        /// <summary>
        /// Names are compared without regard to case, matching how the Windows registry treats
        /// them.
        /// </summary>
        private class MemoryNode
        {
            public readonly Dictionary<string, MemoryNode> SubKeys = new Dictionary<string, MemoryNode>(StringComparer.OrdinalIgnoreCase);
            public readonly Dictionary<string, KeyValuePair<ValueKind, object>> Values = new Dictionary<string, KeyValuePair<ValueKind, object>>(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The key is "hive/view", for example "CurrentUser/64". The trees live for the whole
        /// process.
        /// </summary>
        private static readonly Dictionary<string, MemoryNode> MemoryRoots = new Dictionary<string, MemoryNode>();
        /// <summary>
        /// This one lock guards every in-memory tree and value.
        /// </summary>
        private static readonly object MemoryLock = new object();

        public sealed class Key : IDisposable
        {
            private readonly Microsoft.Win32.RegistryKey _windowsKey;
            private readonly MemoryNode _memoryNode;

            private Key(Microsoft.Win32.RegistryKey windowsKey, MemoryNode memoryNode)
            {
                _windowsKey = windowsKey;
                _memoryNode = memoryNode;
            }

            public static Key OpenBaseKey(Hive hive, View view)
            {
                if (OperatingSystem.IsWindows())
                {
                    return new Key(Microsoft.Win32.RegistryKey.OpenBaseKey(ToWindows(hive), ToWindows(view)), null);
                }

                lock (MemoryLock)
                {
                    // Default and Registry64 share the "64" root, so a value written through one
                    // is visible through the other. Registry32 has a root of its own.
                    string rootName = hive + "/" + (view == View.Registry32 ? "32" : "64");
                    MemoryNode root;
                    if (!MemoryRoots.TryGetValue(rootName, out root))
                    {
                        root = new MemoryNode();
                        MemoryRoots.Add(rootName, root);
                    }
                    return new Key(null, root);
                }
            }

            public Key OpenSubKey(string name)
            {
                return OpenSubKey(name, KeyPermissionCheck.ReadSubTree);
            }

            /// <summary> The sub key, or null if it does not exist. </summary>
            public Key OpenSubKey(string name, KeyPermissionCheck permissionCheck)
            {
                // A null or empty name returns null in both modes rather than this key itself.
                if (string.IsNullOrEmpty(name))
                {
                    return null;
                }

                // A key has either _windowsKey or _memoryNode set. A null _windowsKey means it is
                // an in-memory key.
                if (_windowsKey != null && OperatingSystem.IsWindows())
                {
                    var subKey = _windowsKey.OpenSubKey(name, ToWindows(permissionCheck));
                    return subKey == null ? null : new Key(subKey, null);
                }

                lock (MemoryLock)
                {
                    // Lookup only: a missing part anywhere on the path gives null.
                    var node = FindNode(name, false);
                    return node == null ? null : new Key(null, node);
                }
            }

            public Key CreateSubKey(string name, KeyPermissionCheck permissionCheck)
            {
                if (string.IsNullOrEmpty(name))
                {
                    return null;
                }

                if (_windowsKey != null && OperatingSystem.IsWindows())
                {
                    var subKey = _windowsKey.CreateSubKey(name, ToWindows(permissionCheck));
                    return subKey == null ? null : new Key(subKey, null);
                }

                lock (MemoryLock)
                {
                    // Missing parts are created and existing ones reused, so in memory mode this
                    // never returns null.
                    return new Key(null, FindNode(name, true));
                }
            }

            public object GetValue(string name)
            {
                if (_windowsKey != null && OperatingSystem.IsWindows())
                {
                    return _windowsKey.GetValue(name);
                }

                lock (MemoryLock)
                {
                    KeyValuePair<ValueKind, object> value;
                    // A null name maps to "", the same entry that SetValue(null, ...) writes.
                    return _memoryNode.Values.TryGetValue(name ?? string.Empty, out value) ? value.Value : null;
                }
            }

            public ValueKind GetValueKind(string name)
            {
                if (_windowsKey != null && OperatingSystem.IsWindows())
                {
                    return FromWindows(_windowsKey.GetValueKind(name));
                }

                lock (MemoryLock)
                {
                    KeyValuePair<ValueKind, object> value;
                    // A value that does not exist gives Unknown here.
                    return _memoryNode.Values.TryGetValue(name ?? string.Empty, out value) ? value.Key : ValueKind.Unknown;
                }
            }

            public void SetValue(string name, object value, ValueKind valueKind)
            {
                if (_windowsKey != null && OperatingSystem.IsWindows())
                {
                    _windowsKey.SetValue(name, value, ToWindows(valueKind));
                    return;
                }

                lock (MemoryLock)
                {
                    // The value is stored as given, with no check that it fits valueKind. Setting
                    // it again replaces both the kind and the value.
                    _memoryNode.Values[name ?? string.Empty] = new KeyValuePair<ValueKind, object>(valueKind, value);
                }
            }

            public string[] GetSubKeyNames()
            {
                if (_windowsKey != null && OperatingSystem.IsWindows())
                {
                    return _windowsKey.GetSubKeyNames();
                }

                lock (MemoryLock)
                {
                    // The array is a copy taken under the lock, so later changes to the tree do
                    // not alter it.
                    return _memoryNode.SubKeys.Keys.ToArray();
                }
            }

            public string[] GetValueNames()
            {
                if (_windowsKey != null && OperatingSystem.IsWindows())
                {
                    return _windowsKey.GetValueNames();
                }

                lock (MemoryLock)
                {
                    return _memoryNode.Values.Keys.ToArray();
                }
            }

            public void Dispose()
            {
                // In-memory keys hold nothing to release, and disposing never removes their node.
                if (_windowsKey != null && OperatingSystem.IsWindows())
                {
                    _windowsKey.Dispose();
                }
            }

            private MemoryNode FindNode(string path, bool create)
            {
                var node = _memoryNode;
                // Both '\' and '/' separate parts, and empty parts are dropped, so "A\\B" and
                // "/A/B/" reach the same node.
                foreach (var part in path.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    MemoryNode next;
                    if (!node.SubKeys.TryGetValue(part, out next))
                    {
                        if (!create)
                        {
                            return null;
                        }
                        next = new MemoryNode();
                        node.SubKeys.Add(part, next);
                    }
                    node = next;
                }
                return node;
            }
        }

        public static string GetStringValue(Hive hive, string keyPath, string valueName)
        {
            // Returns null when the key or the value is missing, or when the value is not of kind
            // String (ExpandString included).
            using (var baseKey = Key.OpenBaseKey(hive, View.Default))
            using (var subKey = baseKey.OpenSubKey(keyPath, KeyPermissionCheck.ReadSubTree))
            {
                // This checks that the value exists before it asks for the kind.
                if (subKey == null || subKey.GetValue(valueName) == null || subKey.GetValueKind(valueName) != ValueKind.String)
                {
                    return null;
                }
                return subKey.GetValue(valueName) as string;
            }
        }

        private static Microsoft.Win32.RegistryHive ToWindows(Hive hive)
        {
            switch (hive)
            {
                case Hive.ClassesRoot: return Microsoft.Win32.RegistryHive.ClassesRoot;
                case Hive.CurrentUser: return Microsoft.Win32.RegistryHive.CurrentUser;
                case Hive.Users: return Microsoft.Win32.RegistryHive.Users;
                case Hive.CurrentConfig: return Microsoft.Win32.RegistryHive.CurrentConfig;
                // LocalMachine and any unlisted hive both map here.
                default: return Microsoft.Win32.RegistryHive.LocalMachine;
            }
        }

        private static Microsoft.Win32.RegistryView ToWindows(View view)
        {
            switch (view)
            {
                case View.Registry32: return Microsoft.Win32.RegistryView.Registry32;
                case View.Registry64: return Microsoft.Win32.RegistryView.Registry64;
                default: return Microsoft.Win32.RegistryView.Default;
            }
        }

        private static Microsoft.Win32.RegistryKeyPermissionCheck ToWindows(KeyPermissionCheck check)
        {
            switch (check)
            {
                case KeyPermissionCheck.ReadSubTree: return Microsoft.Win32.RegistryKeyPermissionCheck.ReadSubTree;
                case KeyPermissionCheck.ReadWriteSubTree: return Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree;
                default: return Microsoft.Win32.RegistryKeyPermissionCheck.Default;
            }
        }

        private static Microsoft.Win32.RegistryValueKind ToWindows(ValueKind kind)
        {
            switch (kind)
            {
                case ValueKind.String: return Microsoft.Win32.RegistryValueKind.String;
                case ValueKind.ExpandString: return Microsoft.Win32.RegistryValueKind.ExpandString;
                case ValueKind.Binary: return Microsoft.Win32.RegistryValueKind.Binary;
                case ValueKind.DWord: return Microsoft.Win32.RegistryValueKind.DWord;
                case ValueKind.MultiString: return Microsoft.Win32.RegistryValueKind.MultiString;
                case ValueKind.QWord: return Microsoft.Win32.RegistryValueKind.QWord;
                case ValueKind.None: return Microsoft.Win32.RegistryValueKind.None;
                // Unknown and any unlisted kind map to Unknown.
                default: return Microsoft.Win32.RegistryValueKind.Unknown;
            }
        }

        private static ValueKind FromWindows(Microsoft.Win32.RegistryValueKind kind)
        {
            switch (kind)
            {
                case Microsoft.Win32.RegistryValueKind.String: return ValueKind.String;
                case Microsoft.Win32.RegistryValueKind.ExpandString: return ValueKind.ExpandString;
                case Microsoft.Win32.RegistryValueKind.Binary: return ValueKind.Binary;
                case Microsoft.Win32.RegistryValueKind.DWord: return ValueKind.DWord;
                case Microsoft.Win32.RegistryValueKind.MultiString: return ValueKind.MultiString;
                case Microsoft.Win32.RegistryValueKind.QWord: return ValueKind.QWord;
                case Microsoft.Win32.RegistryValueKind.None: return ValueKind.None;
                default: return ValueKind.Unknown;
            }
        }
    }
}
