// Stand-in for Smart Localization's SmartLocalization.LanguageManager, SmartCultureInfo and ChangeLanguageEventHandler.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace SmartLocalization
{
    [Serializable]
    public class SmartCultureInfo
    {
        public string languageCode;
        public string englishName;
        public string nativeName;
        public bool isRightToLeft;

        public SmartCultureInfo() { }

        public SmartCultureInfo(string languageCode, string englishName, string nativeName, bool isRightToLeft)
        {
            this.languageCode = languageCode;
            this.englishName = englishName;
            this.nativeName = nativeName;
            this.isRightToLeft = isRightToLeft;
        }

        public override string ToString() => languageCode;
    }

    public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguageManager);

    /// Keeps one text table (key to text) per language and answers lookups in the loaded one.
    /// Tables come from RegisterLanguage, from TextAssets in Resources under SmartLocalizationLanguage/Language.{code},
    /// or from files in LanguageFolder named Language.{code}.json / .resx / .txt. A table is either one JSON object
    /// of key/text pairs or resx data entries.
    /// A key that the loaded table lacks gives null, as the library does.
    public class LanguageManager
    {
        private static LanguageManager s_Instance;
        private static readonly object s_Lock = new object();

        /// Folder read for language files (the app's tables are copied beside the build); relative paths are taken from the working folder.
        public static string LanguageFolder { get; set; } = Path.Combine(AppContext.BaseDirectory, "SmartLocalizationLanguage");
        public static string DefaultLanguageCode { get; set; } = "en-US";
        public const string ResourcesFolder = "SmartLocalizationLanguage";

        private readonly Dictionary<string, SmartCultureInfo> m_Cultures = new Dictionary<string, SmartCultureInfo>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Dictionary<string, string>> m_Tables = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, string> m_Current = new Dictionary<string, string>();

        public static LanguageManager Instance
        {
            get
            {
                lock (s_Lock)
                {
                    if (s_Instance == null)
                    {
                        s_Instance = new LanguageManager();
                        s_Instance.LoadDefault();
                    }
                    return s_Instance;
                }
            }
        }

        public static bool HasInstance => s_Instance != null;

        /// Drops the instance, so that the next use reads the language files again.
        public static void ResetInstance() { lock (s_Lock) s_Instance = null; }

        public static void SetDontDestroyOnLoad() { }

        public event ChangeLanguageEventHandler OnChangeLanguage;

        public SmartCultureInfo CurrentlyLoadedCulture { get; private set; }
        public Dictionary<string, string> RawTextDatabase => m_Current;
        public int NumberOfSupportedLanguages => AvailableCodes().Count;
        public string LoadedLanguage => CurrentlyLoadedCulture?.languageCode;

        public static bool LanguageDatabaseExists(string languageCode) =>
            s_Instance != null && s_Instance.m_Tables.ContainsKey(languageCode) || FindAsset(languageCode) != null || FindFile(languageCode) != null;

        /// Adds (or replaces) the table of a language. When it is the loaded language, the new table is used at once.
        public void RegisterLanguage(SmartCultureInfo culture, IDictionary<string, string> table)
        {
            if (culture == null || string.IsNullOrEmpty(culture.languageCode)) throw new ArgumentException("culture needs a language code");
            m_Cultures[culture.languageCode] = culture;
            m_Tables[culture.languageCode] = new Dictionary<string, string>(table ?? new Dictionary<string, string>());
            if (CurrentlyLoadedCulture != null && string.Equals(CurrentlyLoadedCulture.languageCode, culture.languageCode, StringComparison.OrdinalIgnoreCase))
                m_Current = m_Tables[culture.languageCode];
        }

        public void RegisterLanguage(string languageCode, IDictionary<string, string> table) =>
            RegisterLanguage(GetCultureInfo(languageCode) ?? MakeCulture(languageCode), table);

        public List<SmartCultureInfo> GetSupportedLanguages() => AvailableCodes().Select(c => GetCultureInfo(c)).ToList();

        public bool IsLanguageSupported(string languageCode) => !string.IsNullOrEmpty(languageCode) && AvailableCodes().Contains(languageCode, StringComparer.OrdinalIgnoreCase);
        public bool IsLanguageSupported(SmartCultureInfo cultureInfo) => cultureInfo != null && IsLanguageSupported(cultureInfo.languageCode);

        public SmartCultureInfo GetCultureInfo(string languageCode)
        {
            if (string.IsNullOrEmpty(languageCode)) return null;
            if (m_Cultures.TryGetValue(languageCode, out var culture)) return culture;
            if (!AvailableCodes().Contains(languageCode, StringComparer.OrdinalIgnoreCase)) return null;
            return m_Cultures[languageCode] = MakeCulture(languageCode);
        }

        public string GetSupportedSystemLanguageCode()
        {
            string code = System.Globalization.CultureInfo.CurrentUICulture.Name;
            if (IsLanguageSupported(code)) return code;
            string twoLetter = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            return AvailableCodes().FirstOrDefault(c => c.StartsWith(twoLetter + "-", StringComparison.OrdinalIgnoreCase) || string.Equals(c, twoLetter, StringComparison.OrdinalIgnoreCase)) ?? string.Empty;
        }

        public void ChangeLanguage(SmartCultureInfo cultureInfo) => ChangeLanguage(cultureInfo?.languageCode);

        public void ChangeLanguage(string languageCode)
        {
            var table = LoadTable(languageCode);
            if (table == null)
            {
                UnityEngine.Debug.LogError("LanguageManager.ChangeLanguage: language not supported: " + languageCode);
                return;
            }
            m_Current = table;
            CurrentlyLoadedCulture = GetCultureInfo(languageCode);
            OnChangeLanguage?.Invoke(this);
        }

        public void ChangeLanguageAsync(string languageCode, Action onComplete)
        {
            ChangeLanguage(languageCode);
            onComplete?.Invoke();
        }

        public void ChangeLanguageAsync(SmartCultureInfo cultureInfo, Action onComplete) => ChangeLanguageAsync(cultureInfo?.languageCode, onComplete);

        public string GetTextValue(string key)
        {
            if (key == null) return null;
            return m_Current.TryGetValue(key, out var value) ? value : null;
        }

        public bool HasKey(string key) => key != null && m_Current.ContainsKey(key);

        public List<string> GetAllKeys() => m_Current.Keys.ToList();

        public List<string> GetKeysWithinCategory(string category)
        {
            if (string.IsNullOrEmpty(category)) return new List<string>();
            return m_Current.Keys.Where(k => k.StartsWith(category, StringComparison.Ordinal)).ToList();
        }

        private void LoadDefault()
        {
            var codes = AvailableCodes();
            string code = codes.FirstOrDefault(c => string.Equals(c, DefaultLanguageCode, StringComparison.OrdinalIgnoreCase)) ?? codes.FirstOrDefault();
            if (code != null && LoadTable(code) is Dictionary<string, string> table)
            {
                m_Current = table;
                CurrentlyLoadedCulture = GetCultureInfo(code);
            }
            else
            {
                CurrentlyLoadedCulture = MakeCulture(DefaultLanguageCode);
            }
        }

        private Dictionary<string, string> LoadTable(string languageCode)
        {
            if (string.IsNullOrEmpty(languageCode)) return null;
            if (m_Tables.TryGetValue(languageCode, out var table)) return table;
            var asset = FindAsset(languageCode);
            if (asset != null) table = ParseTable(asset.text);
            else
            {
                string file = FindFile(languageCode);
                if (file == null) return null;
                table = ReadFile(file);
            }
            m_Tables[languageCode] = table;
            if (!m_Cultures.ContainsKey(languageCode)) m_Cultures[languageCode] = MakeCulture(languageCode);
            return table;
        }

        private List<string> AvailableCodes()
        {
            var codes = new List<string>(m_Tables.Keys);
            foreach (var asset in UnityEngine.Resources.LoadAll<UnityEngine.TextAsset>(ResourcesFolder))
            {
                string name = asset.name ?? string.Empty;
                if (!name.StartsWith("Language.", StringComparison.Ordinal)) continue;
                string code = name.Substring("Language.".Length);
                if (code.Length > 0 && !codes.Contains(code, StringComparer.OrdinalIgnoreCase)) codes.Add(code);
            }
            if (!string.IsNullOrEmpty(LanguageFolder) && Directory.Exists(LanguageFolder))
            {
                foreach (var path in Directory.GetFiles(LanguageFolder, "Language.*"))
                {
                    string name = Path.GetFileNameWithoutExtension(path);
                    string ext = Path.GetExtension(path).ToLowerInvariant();
                    if (ext != ".json" && ext != ".resx" && ext != ".txt") continue;
                    string code = name.Substring("Language.".Length);
                    if (code.Length > 0 && !codes.Contains(code, StringComparer.OrdinalIgnoreCase)) codes.Add(code);
                }
            }
            return codes;
        }

        private static UnityEngine.TextAsset FindAsset(string languageCode) =>
            string.IsNullOrEmpty(languageCode) ? null : UnityEngine.Resources.Load<UnityEngine.TextAsset>(ResourcesFolder + "/Language." + languageCode);

        private static string FindFile(string languageCode)
        {
            if (string.IsNullOrEmpty(LanguageFolder) || string.IsNullOrEmpty(languageCode) || !Directory.Exists(LanguageFolder)) return null;
            foreach (var ext in new[] { ".json", ".resx", ".txt" })
            {
                string path = Path.Combine(LanguageFolder, "Language." + languageCode + ext);
                if (File.Exists(path)) return path;
            }
            return null;
        }

        /// Reads a JSON object of key/text pairs, or resx data entries (&lt;data name="KEY"&gt;&lt;value&gt;text&lt;/value&gt;&lt;/data&gt;).
        public static Dictionary<string, string> ParseTable(string content)
        {
            var table = new Dictionary<string, string>();
            if (string.IsNullOrWhiteSpace(content)) return table;
            string trimmed = content.TrimStart('\uFEFF', ' ', '\t', '\r', '\n');
            if (trimmed.StartsWith("{"))
            {
                foreach (var p in JObject.Parse(trimmed).Properties())
                    table[p.Name] = p.Value.Type == JTokenType.Null ? null : p.Value.ToString();
                return table;
            }
            var doc = XDocument.Parse(trimmed);
            foreach (var data in doc.Descendants("data"))
            {
                var name = data.Attribute("name")?.Value;
                if (name == null) continue;
                table[name] = data.Element("value")?.Value ?? string.Empty;
            }
            return table;
        }

        private static Dictionary<string, string> ReadFile(string path) => ParseTable(File.ReadAllText(path));

        private static SmartCultureInfo MakeCulture(string languageCode)
        {
            try
            {
                var ci = System.Globalization.CultureInfo.GetCultureInfo(languageCode);
                return new SmartCultureInfo(languageCode, ci.EnglishName, ci.NativeName, ci.TextInfo.IsRightToLeft);
            }
            catch (System.Globalization.CultureNotFoundException)
            {
                return new SmartCultureInfo(languageCode, languageCode, languageCode, false);
            }
        }
    }
}
