/*
 * Loads UI strings from XML TextAssets under Resources/Text, one asset per language, picked by the
 * device's language name. Init must run before any lookup. Strings.Translate is the short form the
 * UI uses, and its second overload fills format items like {0}.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using System.Linq;

public class Strings {

    public static string Translate(string key) {
        return Localization.GetString(key);
    }

    public static string Translate(string key, params object[] args) {
        return string.Format(Localization.GetString(key), args);
    }
}

public class Localization {

    /// <summary>
    /// Names of every locale asset found in Resources/Text.
    /// </summary>
    public static List<string> Locales { get; private set; }

    static Dictionary<string, TextAsset> localesDict;

    static Dictionary<string, string> localizationDict;

    static string language;

    public static string CurrentLanguage {
        get { return language; }
    }

    /// <summary>
    /// Asks Android's Java Locale for the default locale's language name, written in English via
    /// Locale.US and lowercased, for example "english". Asset names must therefore be such
    /// lowercase English names. An unmatched language falls back to "english", so that asset must
    /// exist.
    /// </summary>
    public static void Init() {
        LoadLocalizationList();

        string DEFAULT_LANGUAGE = "english";

        AndroidJavaClass c = new AndroidJavaClass("java/util/Locale");
        AndroidJavaObject loc = c.CallStatic<AndroidJavaObject>("getDefault");
        AndroidJavaObject currentLocale = c.GetStatic<AndroidJavaObject>("US");

        language = loc.Call<string>("getDisplayLanguage", new object[] { currentLocale }).ToLower();

        if (!localesDict.ContainsKey(language)) {
            language = DEFAULT_LANGUAGE;
        }

        localizationDict = LoadLocale(localesDict[language]);
    }

    /// <summary>
    /// Keys the assets by asset name, so two assets with the same name would make Add throw.
    /// </summary>
    static void LoadLocalizationList() {
        var list = Resources.LoadAll("Text", typeof(TextAsset));

        var d = new Dictionary<string, TextAsset>();

        for (int i = 0; i < list.Length; i++) {
            d.Add(((TextAsset)list[i]).name, (TextAsset)list[i]);
        }

        localesDict = d;
        Locales = localesDict.Keys.ToList();
    }

    /// <summary>
    /// A missing key comes back wrapped rather than failing, so "score" without an entry shows as
    /// "#score#".
    /// </summary>
    public static string GetString(string key) {
        if (!localizationDict.ContainsKey(key)) {
            return "#" + key + "#";
        }
        return localizationDict[key];
    }   

    /// <summary>
    /// Expects a root element named Locale whose child elements each give one entry: the element
    /// name is the key and the inner text is the value. A repeated key or malformed XML is logged
    /// with the asset name and then rethrown.
    /// </summary>
    static Dictionary<string, string> LoadLocale(TextAsset locale) {
        try {
            Dictionary<string, string> lastLocalizationDict = new Dictionary<string, string>();
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(locale.text);

            foreach (XmlNode item in doc["Locale"]) {
                lastLocalizationDict.Add(item.Name, item.InnerText);
            }

            return lastLocalizationDict;
        } catch (Exception e) {
            Debug.LogError("Error in Localization.LoadLocale(" + locale.name + "): " + e.Message);
            throw;
        }
    }
}
