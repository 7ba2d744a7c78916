/*
 * Chooses the game's text language from a fixed table of supported languages and passes its
 * three-letter code to the Dralavia localization manager. The single instance is published through
 * Instance from OnAddManager until OnRemoveManager. Init must run before the code properties are
 * read: it sets the localization XML path, caches the default language and sets the current one
 * from the device language. All three public setters go through SetGameLanguage, which falls back
 * to the default when a lookup fails or, in release configurations, when the language is disabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



namespace HarborMaster
{
    public class CLanguageManager : CDralaviaManagerBase
    {
        /// <summary>
        /// Set by OnAddManager and cleared by OnRemoveManager, so Instance is null outside that
        /// window.
        /// </summary>
        private static CLanguageManager ms_instance = null;

        //////////////////////////////////////////////////////////

        public static CLanguageManager Instance
        {
            get { return ms_instance; }
        }

        //////////////////////////////////////////////////////////

        ///	<summary>
        ///	A list of all supported languages and their codes
        ///	
        ///	NOTE: Levels (e.g.comic books) may only contain image files for those languages which are additionally supported
        ///	by the real game's UI (i.e. which do have text xml). 
        ///	</summary>
        private List<CLanguageInfo> m_supportedLanguages = new List<CLanguageInfo>
        {
            new CLanguageInfo(SystemLanguage.English, "en", "eng", true),
            new CLanguageInfo(SystemLanguage.German, "de", "deu", true)
        };

        ///	<summary>
        ///	Unity's SystemLanguage value corresponding to the forced default language valid for release builds
        ///	</summary>
        private SystemLanguage m_defaultLangCode = SystemLanguage.English;

        ///	<summary>
        ///	Current language config (valid only for current game instance)
        ///	</summary>
        CLanguageInfo m_currentLanguage;

        ///	<summary>
        ///	Cache for default language config corresponding to m_defaultLangCode
        ///	</summary>			
        CLanguageInfo m_defaultLanguage;

        //////////////////////////////////////////////////////////

        #region CDralaviaManager members

        protected override void OnAddManager()
        {
            base.OnAddManager();

            ms_instance = this;
        }

        public void Init()
        {
            // Configures the localization manager for XML input read from this path under
            // Assets/Resources/Data.
            CDralaviaLocaXmlIO.XmlPath = "Assets/Resources/Data/" + CRGlobals.TEXTS_XML;
            CSingleton<CDralaviaLocaManager>.GetInstance().IO = CDralaviaLocaManager.IOType.XML;

            //	setup defaults
            m_defaultLanguage = FindBySystemLanguage(m_defaultLangCode);
            // This is only an assert; if the default code were missing from the table, the
            // defaultLanguage code properties would throw a NullReferenceException later.
            CDralaviaDebug.Assert(m_defaultLanguage != null, "CLanguageInfo for default language " + m_defaultLangCode + " not found!");

            //	determine the CurrentLanguage...
            SystemLanguage systemLanguage = GetSystemLanguage();
            // The device language decides the start language; an unsupported or unparsed language
            // falls back to the default inside SetGameLanguage.
            SetGameLanguageBySystemLanguage(systemLanguage);
        }

        protected override void OnRemoveManager()
        {
            base.OnRemoveManager();

            ms_instance = null;
        }

        #endregion

        //////////////////////////////////////////////////////////

        public string twoLetterCode
        {
            get
            {
                // Dereferences m_currentLanguage, which is null until Init or one of the
                // SetGameLanguage methods has run.
                return m_currentLanguage.twoLetterCode;
            }
        }

        public string threeLetterCode
        {
            get
            {
                return m_currentLanguage.threeLetterCode;
            }
        }

        //////////////////////////////////////////////////////////

        public string defaultLanguageTwoLetterCode
        {
            get
            {
                // Reads the cache filled by Init.
                return m_defaultLanguage.twoLetterCode;
            }
        }

        public string defaultLanguageThreeLetterCode
        {
            get
            {
                return m_defaultLanguage.threeLetterCode;
            }
        }

        //////////////////////////////////////////////////////////

        private void SetGameLanguage(CLanguageInfo _language)
        {

            // Logged before the null check; a found language prints through ToString, e.g.
            // English|en|eng.
            CDralaviaDebug.Log("Setting game language to: " + _language);

            // Falls back when the lookup found nothing, or when the language is disabled and the
            // build is configured for release; e.g. SetGameLanguageByTwoLetterCode("fr") finds no
            // entry and ends on English.
            if (_language == null || (!_language.bEnabled && CRGlobals.IsConfiguredForRelease()))
            {
                const string msg = "Language unknown or not yet enabled for release. Using default language.";

                CDralaviaDebug.LogWarning(msg);

                // Looked up again from m_defaultLangCode instead of using the m_defaultLanguage
                // cache, so the fallback also works before Init has filled that cache.
                _language = FindBySystemLanguage(m_defaultLangCode);
                CDralaviaDebug.Assert(_language != null, "Default language not found!");
            }

            m_currentLanguage = _language;

            // The localization manager is keyed by the three-letter code.
            CSingleton<CDralaviaLocaManager>.GetInstance().Language = m_currentLanguage.threeLetterCode;

            // The localization manager's default is the fixed string eng and does not follow
            // m_defaultLangCode.
            CSingleton<CDralaviaLocaManager>.GetInstance().DefaultLanguage = "eng";
        }

        public void SetGameLanguageBySystemLanguage(SystemLanguage _language)
        {
            CLanguageInfo languageInfo = FindBySystemLanguage(_language);
            SetGameLanguage(languageInfo);
        }

        public void SetGameLanguageByTwoLetterCode(string _twoLetterCode)
        {
            CLanguageInfo languageInfo = FindByTwoLetterCode(_twoLetterCode);
            SetGameLanguage(languageInfo);
        }

        public void SetGameLanguageByThreeLetterCode(string _threeLetterCode)
        {
            CLanguageInfo languageInfo = FindByThreeLetterCode(_threeLetterCode);
            SetGameLanguage(languageInfo);
        }

        //////////////////////////////////////////////////////////

        public CLanguageInfo FindBySystemLanguage(SystemLanguage _lang)
        {
            // A linear search that returns the first match, or null for a language not in the
            // table; the two code searches below work the same way, using ordinal, case-sensitive
            // string equality.
            for (int iii = 0; iii < m_supportedLanguages.Count; iii++)
            {
                CLanguageInfo languageInfo = m_supportedLanguages[iii];

                if (languageInfo.systemLangCode == _lang)
                {
                    return languageInfo;
                }
            }

            return null;
        }

        //////////////////////////////////////////////////////////

        public CLanguageInfo FindByTwoLetterCode(string _twoLetterCode)
        {
            for (int iii = 0; iii < m_supportedLanguages.Count; iii++)
            {
                CLanguageInfo languageInfo = m_supportedLanguages[iii];

                if (languageInfo.twoLetterCode == _twoLetterCode)
                {
                    return languageInfo;
                }
            }

            return null;
        }

        //////////////////////////////////////////////////////////

        public CLanguageInfo FindByThreeLetterCode(string _threeLetterCode)
        {
            for (int iii = 0; iii < m_supportedLanguages.Count; iii++)
            {
                CLanguageInfo languageInfo = m_supportedLanguages[iii];

                if (languageInfo.threeLetterCode == _threeLetterCode)
                {
                    return languageInfo;
                }
            }

            return null;
        }

        //////////////////////////////////////////////////////////

        public SystemLanguage GetSystemLanguage()
        {
            SystemLanguage language = SystemLanguage.Unknown;

            // Outside the editor the device locale is read from java.util.Locale through Unity's
            // Android JNI bridge, so this branch needs an Android runtime.
            if (!CDralaviaAppInfo.IsInEditor())
            {
                AndroidJavaClass javaLocale = new AndroidJavaClass("java/util/Locale");
                AndroidJavaObject defLang = javaLocale.CallStatic<AndroidJavaObject>("getDefault");
                AndroidJavaObject locEn = javaLocale.GetStatic<AndroidJavaObject>("US");
                // getDisplayLanguage with Locale.US gives the language name in English, e.g.
                // German on a German device, which is then matched against the SystemLanguage
                // member names.
                string urLang = defLang.Call<string>("getDisplayLanguage", locEn);

				//	fails in case language key not listed Unity API doc for sys.lang!!!
                try
                {
                    // Enum.Parse throws for a name that is not a SystemLanguage member; the catch
                    // logs it, the result stays Unknown, and no table entry matches Unknown, so
                    // the default language is used.
                    language = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), urLang);
                }
                catch (Exception e)
                {
                    CDralaviaDebug.LogError(e.Message);
                }
            }

            else
            {
                // The editor reports German here, so editor runs start in German rather than the
                // default English.
                language = SystemLanguage.German;
            }

            return language;
        }

        //////////////////////////////////////////////////////////

        public class CLanguageInfo
        {
            /// <summary>
            /// Only checked in release configurations, where SetGameLanguage rejects disabled
            /// languages.
            /// </summary>
            public bool bEnabled;
            public SystemLanguage systemLangCode;
            public string twoLetterCode;
            public string threeLetterCode;

            public CLanguageInfo(SystemLanguage _sysLang, string _twoLetter, string _threeLetter, bool _bEnabled)
            {
                systemLangCode = _sysLang;
                twoLetterCode = _twoLetter;
                threeLetterCode = _threeLetter;
                bEnabled = _bEnabled;
            }

            public override string ToString()
            {
                // Produces e.g. German|de|deu, the form seen in the SetGameLanguage log.
                return "" + systemLangCode + "|" + twoLetterCode + "|" + threeLetterCode;
            }
        }
    }
}
