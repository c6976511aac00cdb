// Stand-in for Smart Localization (SmartLocalization): LanguageManager, a lazily made singleton component holding the
// key -> text table of one language read from Resources/Localization/<code>.json (a flat JSON object, through
// Resources.Load<TextAsset>); "en" is loaded at start; an unknown key gives null. Dropped on Engine.Resetting.
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace SmartLocalization
{
    public class SmartCultureInfo
    {
        public string languageCode;
        public string englishName;

        public SmartCultureInfo(string languageCode, string englishName)
        {
            this.languageCode = languageCode;
            this.englishName = englishName;
        }
    }

    public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguageManager);

    public class LanguageManager : MonoBehaviour
    {
        const string DefaultLanguage = "en";
        // Codes of the system languages the engine stand-in reports.
        static readonly Dictionary<string, string> languageCodes = new Dictionary<string, string> { { "English", "en" } };

        static LanguageManager instance;
        static bool dontDestroyOnLoad;

        Dictionary<string, string> texts = new Dictionary<string, string>();

        public event ChangeLanguageEventHandler OnChangeLanguage;

        static LanguageManager()
        {
            Engine.Resetting += () =>
            {
                instance = null;
                dontDestroyOnLoad = false;
            };
        }

        public static LanguageManager Instance
        {
            get
            {
                if (instance == null) instance = new GameObject("LanguageManager").AddComponent<LanguageManager>();
                return instance;
            }
        }

        public static bool HasInstance => instance != null;

        public static void SetDontDestroyOnLoad()
        {
            dontDestroyOnLoad = true;
            if (instance != null) DontDestroyOnLoad(instance.gameObject);
        }

        void Awake()
        {
            if (dontDestroyOnLoad) DontDestroyOnLoad(gameObject);
            texts = LoadTexts(DefaultLanguage) ?? texts;
        }

        void OnDestroy()
        {
            if (instance == this) instance = null;
        }

        public string GetTextValue(string key) => key != null && texts.TryGetValue(key, out string value) ? value : null;

        public SmartCultureInfo GetDeviceCultureIfSupported()
        {
            string name = Application.systemLanguage.ToString();
            if (!languageCodes.TryGetValue(name, out string code)) return null;
            return Resources.Load<TextAsset>("Localization/" + code) != null ? new SmartCultureInfo(code, name) : null;
        }

        public void ChangeLanguage(SmartCultureInfo cultureInfo) => ChangeLanguage(cultureInfo.languageCode);

        public void ChangeLanguage(string languageCode)
        {
            Dictionary<string, string> loaded = LoadTexts(languageCode);
            if (loaded == null)
            {
                Debug.LogError("LanguageManager: no language file for " + languageCode);
                return;
            }
            texts = loaded;
            OnChangeLanguage?.Invoke(this);
        }

        static Dictionary<string, string> LoadTexts(string languageCode)
        {
            TextAsset asset = Resources.Load<TextAsset>("Localization/" + languageCode);
            if (asset == null) return null;
            var result = new Dictionary<string, string>();
            using (JsonDocument document = JsonDocument.Parse(asset.text))
            {
                foreach (JsonProperty property in document.RootElement.EnumerateObject())
                    result[property.Name] = property.Value.ValueKind == JsonValueKind.String ? property.Value.GetString() : property.Value.GetRawText();
            }
            return result;
        }
    }
}
