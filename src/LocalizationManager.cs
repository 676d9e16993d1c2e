/*
 * Keeps one persistent instance that holds a key-to-string table loaded from a JSON TextAsset in
 * Resources, chosen by language code. It answers text and sprite lookups against that table.
 * LoadLocalizedText replaces the table, stores the code in PlayerPrefs under "lang" and sets the
 * ready flag that GetIsReady reports.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;
using System;

/// <summary>
/// This is the shape JsonUtility.FromJson expects: an object with an "items" array of key/value
/// pairs.
/// </summary>
[Serializable]
public class LocalizationData
{
    public LocalizationItem[] items;
}

[Serializable]
public class LocalizationItem
{
    public string key;
    public string value;
}

public class LocalizationManager : MonoBehaviour
{
    public static LocalizationManager instance;

    private Dictionary<string, string> localizedText = new Dictionary<string, string>();
    private string missingTextString = "Localized text not found";
    /// <summary>
    /// The value stays "NA" until a load, and GetSavedLang returns the same value when nothing is
    /// saved.
    /// </summary>
    private string currentLanguage = "NA";

    // Getter for currentLanguage
    public string GetCurrentLanguage()
    {
        return currentLanguage;
    }

    private void Awake()
    {
        // Singleton 
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
        // Run when switching between scenes 
        DontDestroyOnLoad(gameObject);
    }

    public string GetSavedLang()
    {
        return PlayerPrefs.GetString("lang", "NA");
    }

    private string GetFilePath(string langCode)
    {
        string filePath;
        if (langCode == "en")
        {
            filePath = "localizedText_en";
        }
        else if (langCode == "de")
        {
            filePath = "localizedText_de";
        }
        else if (langCode == "fr")
        {
            filePath = "localizedText_fr";
        }
        else if (langCode == "it")
        {
            filePath = "localizedText_it";
        }
        else if (langCode == "es")
        {
            filePath = "localizedText_es";
        }
        else if (langCode == "ru")
        {
            filePath = "localizedText_ru";
        }
        else if (langCode == "por")
        {
            filePath = "localizedText_por";
        }
        else
        {
            // Any unlisted code, including "NA", falls back to the English file.
            filePath = "localizedText_en";
        }
        return filePath;
    }

    public void LoadLocalizedText(string langCode)
    {
        LoadLocalizedText(langCode, GetFilePath(langCode));
    }

    public void LoadLocalizedText(string langCode, string fileName)
    {
        localizedText = new Dictionary<string, string>();

        // The code is kept as given even when the English fallback file is loaded, so for "ja" the
        // text comes from English while sprite lookups search the "ja/" folder.
        currentLanguage = langCode;

        TextAsset langText = Resources.Load<TextAsset>(fileName);
        if (langText != null)
        {
            string dataAsJson = langText.text;
            LocalizationData loadedData = JsonUtility.FromJson<LocalizationData>(dataAsJson);

            for (int i = 0; i < loadedData.items.Length; i++)
            {
                // Dictionary.Add throws on a repeated key, which ends the load before the language
                // is saved or isReady is set.
                localizedText.Add(loadedData.items[i].key, loadedData.items[i].value);
            }

            Debug.Log("Data loaded, dictionary contains: " + localizedText.Count + " entries");
        }
        else
        {
            // With no file the table stays empty, yet the code is still saved and isReady still
            // becomes true.
            Debug.LogError("Cannot find file!");
        }

        // Save language on device
        PlayerPrefs.SetString("lang", langCode);
        PlayerPrefs.Save();

        isReady = true;
    }

    public bool HasLocalizedValue(string key)
    {
        return localizedText.ContainsKey(key);
    }

    public string GetLocalizedValue(string key)
    {
        // For example, a missing key under "en" yields "Localized text not found - en".
        string result = missingTextString + " - " + currentLanguage;
        if (localizedText.ContainsKey(key))
        {
            result = localizedText[key];
        }
        return result;
    }

    public Sprite GetLocalizedSprite(string key)
    {
        // Resources.Load returns null when no sprite exists at "<code>/<key>", and LocalizedImage
        // checks for that null.
        return Resources.Load<Sprite>(currentLanguage + "/" + key);
    }
    private bool isReady = false;
    public bool GetIsReady()
    {
        return isReady;
    }
}
