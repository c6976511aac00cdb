using UnityEngine;
using UnityEngine.UI;

namespace SmartLocalization.Editor
{
    /// <summary>
    /// A Wrapper of the Text Component.
    /// </summary>
    [RequireComponent(typeof(Text))]
    public class LocalizedText : MonoBehaviour
    {
        private Text textObject;

        /// <summary>
        /// The Localized Key from which to retrieve the localized value.
        /// </summary>
        public string localizedKey = "INSERT_KEY_HERE";

        /// <summary>
        /// Subscribes first, then applies the current language at once, so the text is right before
        /// any language change.
        /// </summary>
        void Awake()
        {
            textObject = GetComponent<Text>();
            LanguageManager languageManager = LanguageManager.Instance;
            languageManager.OnChangeLanguage += OnChangeLanguage;
            OnChangeLanguage(languageManager);
        }

        void OnDestroy()
        {
            // Unsubscribes only while a manager still exists, so Instance is not touched after it
            // is gone.
            if (LanguageManager.HasInstance)
            {
                LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;    
            }
        }

        void OnChangeLanguage(LanguageManager languageManager)
        {
            // Reads from the singleton rather than the argument passed in.
            textObject.text = LanguageManager.Instance.GetTextValue(localizedKey);
        }
    }
}
