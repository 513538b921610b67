/*
 * Holds one label table loaded from Resources and turns string ids into text in the current
 * language. Awake takes the language from PlayerPrefs, or from the OS language if none is saved,
 * and stores it. It keeps the first manager and destroys any later one. Label components register
 * while enabled, and Switch saves a new language and refreshes each registered component. GetLabel
 * finds the message by id and picks its text for the current language, falling back to
 * defaultLanguage.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DradaFen {
    [System.Serializable]
    public class LanguageItem
    {
        public string language;
        public string text;
    }

    [System.Serializable]
    public class ActionMessage
    {
        public string id;
        public LanguageItem[] labels;
    }

    public class LabelManager : MonoBehaviour
    {
        public SystemLanguage defaultLanguage = SystemLanguage.English;
        /// <summary>
        /// Read by the static GetLabel, so lookups return a marker string until some manager's
        /// Awake has run.
        /// </summary>
        public static LabelManager instance;

        LabelManagerData data;
        /// <summary>
        /// Holds a SystemLanguage name such as "French"; LanguageItem.language must equal it
        /// exactly, case included.
        /// </summary>
        public static string currentLanguage = string.Empty;

        static List<LabelComponent> labelComponents = new List<LabelComponent>();

        void Awake()
        {
            // An empty saved value counts as no saved choice.
            if(PlayerPrefs.GetString("systemlanguage") != string.Empty)
            {
                currentLanguage = PlayerPrefs.GetString("systemlanguage");
            } else
            {
                currentLanguage = Application.systemLanguage.ToString();
            }

            // This runs for every manager, including duplicates destroyed just below.
            PlayerPrefs.SetString("systemlanguage", currentLanguage);
            PlayerPrefs.Save();

            if (instance == null) {
                instance = this;

                UnityEngine.Object obj = Resources.Load("LabelManagerData", typeof(LabelManagerData));
                if (obj != null) {
                    // GetLabel reads this clone, not the loaded asset itself.
                    data = Instantiate(obj) as LabelManagerData;
                } else {
                    Debug.LogError("LabelManager: No data found.");
                }
                // DontDestroyOnLoad applies only to root objects, hence the parent check.
                if (transform.parent == null) {
                    DontDestroyOnLoad(gameObject);
                }
            } else {
                DestroyImmediate(gameObject);
            }
        }

        public static void AddLabelComponent(LabelComponent lc)
        {
            labelComponents.Add(lc);
        }

		public static void RemoveLabelComponent(LabelComponent lc)
        {
            labelComponents.Remove(lc);
        }

        /// <summary>
        /// The new language is saved before the refresh, so each component's Refresh already reads
        /// it through GetLabel.
        /// </summary>
        public static void Switch(SystemLanguage desiredLanguage)
        {
            currentLanguage = desiredLanguage.ToString();

            PlayerPrefs.SetString("systemlanguage", currentLanguage);
            PlayerPrefs.Save();

            foreach (LabelComponent lc in labelComponents)
            {
                lc.Refresh();
            }
        }

        public static string GetLabel(string id)
        {
            if (instance == null) {
                Debug.LogError("LabelManager: No instance found.");
                return "undefined";
			}

            if (instance.data == null) {
                Debug.LogError("LabelManager: No LabelManagerData attached.");
                return "nodata";
            }

            string label = string.Empty;

            // Linear scan where the first matching id wins, so later duplicates are never seen.
            foreach (ActionMessage actionMessage in instance.data.messages) {
                if (actionMessage.id == id) {
                    label = instance.SelectLabelByLG(actionMessage.labels);

                    //support <br> for newlines
                    label = label.Replace ("<br>", "\n");
                    break;
                }
            }

            return label;
        }

        /// <summary>
        /// If the current language has no entry, or its text is empty, the default language is
        /// tried. Example: current "German", entries English and French, default English, so the
        /// English text is returned; with neither match the result is empty.
        /// </summary>
        string SelectLabelByLG(LanguageItem[] labels)
        {
            string label = string.Empty;

            foreach (LanguageItem languageItem in labels) {
                if (languageItem.language == currentLanguage) {
                    label = languageItem.text;
                    break;
                }
            }

            if (label == string.Empty) {
                label = GetLabelByLG(defaultLanguage.ToString(), labels);
            }

            return label;
        }

        string GetLabelByLG(string language, LanguageItem[] labels)
        {
            string label = string.Empty;

            // Returns the first entry whose language matches, or an empty string.
            foreach (LanguageItem languageItem in labels) {
                if (languageItem.language == language) {
                    label = languageItem.text;
                    break;
                }
            }

            return label;
        }
    }
}
