/*
 * Stores the extra words found on each level as a small JSON file per level and language under the
 * persistent data path. Reads fall back to an empty list when the file is missing or cannot be
 * read or parsed, and each save replaces the whole list.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class ExtraWordsData
{
    public static void Setup()
    {
    }

    /// <summary>
    /// Overwrites the level's file with exactly this list.
    /// </summary>
    public static void SetFoundExtraWords(int levelNum, List<string> words)
    {
        Save(new LevelExtraWordsData{foundWords=words}, levelNum);
    }

    public static List<string> GetFoundExtraWords(int levelNum)
    {
        LevelExtraWordsData extraWords = Load(levelNum);
        if(extraWords != null)
        {
            return extraWords.foundWords;
        }
        return new List<string>();
    }

    private static LevelExtraWordsData Load(int levelNum)
    {
        LevelExtraWordsData extraWords;
        if(File.Exists(FormatFile(levelNum)))
        {
            try
            {
                string json = File.ReadAllText(FormatFile(levelNum));
                extraWords = JsonUtility.FromJson<LevelExtraWordsData>(json);
            }
            catch
            {
                extraWords = new LevelExtraWordsData();
            }
        }
        else
        {
            extraWords = new LevelExtraWordsData();
        }
        return extraWords;
    }

    private static void Save(LevelExtraWordsData extraWords, int levelNum)
    {
        File.WriteAllText(FormatFile(levelNum), JsonUtility.ToJson(extraWords));
    }

    /// <summary>
    /// English adds no language part to the name; e.g. level 12 becomes ExtraWordsLevel12.gd in
    /// English and ExtraWordsLevelfr12.gd in French.
    /// </summary>
    private static string FormatFile(int levelNum)
    {
        string lang = string.Empty;
        if(LocalizationManager.instance.GetCurrentLanguage() != "en")
        {
            lang = LocalizationManager.instance.GetCurrentLanguage();
        }
        return Application.persistentDataPath + "/ExtraWordsLevel" + lang + levelNum + ".gd";
    }

    [System.Serializable]
    private class LevelExtraWordsData
    {
        public List<string> foundWords = new List<string>();
    }
}
