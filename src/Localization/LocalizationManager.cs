/*
 * Loads translated strings from bundled JSON text assets into a static table keyed by string id
 * and then by language id, and answers lookups in the current language. The first
 * LocalizationManager to wake becomes the instance, survives scene loads and builds the table in
 * Init; any later copy destroys its own object. LoadExternalLocalization downloads one more file
 * in the same JSON shape and merges it into that table. Setting CurrentLanguage raises
 * OnLanguageChanged so listeners can fetch their strings again.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

namespace Localization
{
    public class LocalizationManager : MonoBehaviour
    {
        private static LocalizationManager Instance = null;
        public string forceDefaultLanguage;


        public  System.Collections.Generic.List<UnityEngine.TextAsset> LocalizationFiles;

        private void Awake()
        {
            if (Instance != null)
            {
                Destroy(gameObject);
                // Returning here keeps a second copy from rebuilding the shared static table.
                return;
            }

            Instance = this;
            DontDestroyOnLoad(gameObject);
            
           
            Init();
        }


        private static string _currentLanguage;

        public static string CurrentLanguage {
            get
            {
                // An unset or empty language falls back to DefaultLanguage, so assigning an empty
                // string makes the next read return the default again.
                if (string.IsNullOrEmpty(_currentLanguage))
                {
                    _currentLanguage = DefaultLanguage;
                }

                return _currentLanguage;
            }
            set
            {
                // Setting the same language again does not raise OnLanguageChanged.
                if (_currentLanguage == value)
                {
                    return;
                }

                _currentLanguage = value;
                
                OnLanguageChanged?.Invoke(_currentLanguage);
            }
        }

        public static string DefaultLanguage

        {
            get
            {
                // A non-blank forceDefaultLanguage wins; with no instance the check sees an empty
                // string and falls through to the system language.
                if (!string.IsNullOrWhiteSpace(Instance?.forceDefaultLanguage ?? string.Empty)) return Instance?.forceDefaultLanguage ?? string.Empty;

                // Only Italian maps to "it"; every other system language gives "en".
                switch (Application.systemLanguage)
                {
                    case SystemLanguage.Italian:
                        return "it";
                    default:
                        return "en";
                }
            }
        }

        public static event Action<string> OnLanguageChanged;
        private static System.Collections.Generic.Dictionary<string, LocalizedString> LocalizationDictionary;

        private static void Init()
        {
            LocalizationDictionary = new System.Collections.Generic.Dictionary<string, LocalizedString>();


            foreach (TextAsset localizationFile in Instance.LocalizationFiles)
            {

                LocalizationFileData localizationFileData = JsonConvert.DeserializeObject<LocalizationFileData>(localizationFile.text);

                foreach (var pair in localizationFileData.Localization)
                {
                    if (!LocalizationDictionary.ContainsKey(pair.Key))
                    {
                        LocalizationDictionary.Add(pair.Key, new LocalizedString());
                    }

                    // Add throws if two bundled files give the same id for the same LanguageId, so
                    // each language's ids must be unique across files.
                    LocalizationDictionary[pair.Key].LocalizationsDictionary.Add(localizationFileData.LanguageId, pair.Value);
                }
            }
            
            initialized = true;
        }

        private static bool initialized = false;

        public static string GetLocalizedString(string id)
        {
            // Before Init runs, callers get this fixed message rather than an empty string.
            if (initialized == false)
            {
                return "LocalizationManager uninitialized";
            }

            if (LocalizationDictionary.ContainsKey(id))
            {
                return LocalizationDictionary[id].GetLocalization();
            }

            // An unknown id gives an empty string.
            return string.Empty;
        }
        
        /// <summary>
        /// Gives false if the server can't be reached or answers with a non-success status; JSON
        /// errors are not caught. Merged strings show on the next lookup and no event is raised.
        /// </summary>
        public static async Task<bool> LoadExternalLocalization(string url)
        {
            using (var httpClient = new HttpClient())
            {
                HttpResponseMessage httpResponse;
                try
                {
                    httpResponse = await httpClient.GetAsync(url);
                }
                catch (HttpRequestException)
                {
                    // A server that can't be reached is a failed download too.
                    return false;
                }

                if (httpResponse.IsSuccessStatusCode)
                {
                    LocalizationFileData localizationFileData = JsonConvert.DeserializeObject<LocalizationFileData>(await httpResponse.Content.ReadAsStringAsync());
                    
                    foreach (var pair in localizationFileData.Localization)
                    {
                        if (!LocalizationDictionary.ContainsKey(pair.Key))
                        {
                            LocalizationDictionary.Add(pair.Key, new LocalizedString());
                        }

                        // The indexer replaces an existing text for the same language, so
                        // downloaded strings override the bundled ones.
                        LocalizationDictionary[pair.Key].LocalizationsDictionary[localizationFileData.LanguageId] = pair.Value;
                    }
                    
                    return true;
                }

                return false;
            }
        }
    }

    /// <summary>
    /// Holds all translations of one string id, keyed by language id.
    /// </summary>
    class LocalizedString
    {

        public LocalizedString()
        {
            LocalizationsDictionary = new System.Collections.Generic.Dictionary<string, string>();
        }
        
        public System.Collections.Generic.Dictionary<string, string> LocalizationsDictionary { get; set; }

        /// <summary>
        /// Falls back from the requested language to the default, then to any stored text; with
        /// only an "it" entry and both current and default "en", the Italian text is returned.
        /// </summary>
        public string GetLocalization(string lang)
        {
            if (LocalizationsDictionary.ContainsKey(lang))
            {
                return LocalizationsDictionary[lang];
            }

            if (LocalizationsDictionary.ContainsKey(LocalizationManager.DefaultLanguage))
            {
                return LocalizationsDictionary[LocalizationManager.DefaultLanguage];
            }
            
            // Gives null only when no translation is stored; which value comes first follows the
            // dictionary's order.
            return LocalizationsDictionary.Values.FirstOrDefault();
        }

        public string GetLocalization()
        {
            return GetLocalization(LocalizationManager.CurrentLanguage);
        }
    }

    /// <summary>
    /// Matches one JSON file: a language id and a map from string id to text.
    /// </summary>
    class LocalizationFileData
    {
        public string LanguageId { get; set; }
        public System.Collections.Generic.Dictionary<string, string> Localization { get; set; }
    }
}
