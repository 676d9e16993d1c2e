/*
 * Reads level definitions from a per-language JSON resource and builds Level objects from it. Load
 * picks the resource by language code and parses it into a static SimpleJSON tree. LoadLevel and
 * LoadExtraWords parse it on first use and then read data.levels, whose keys are level numbers
 * written as strings. Each level entry supplies letters, allwords, grid and solution.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class Level
{
    public int number;
    public String[,] grid;
    /// <summary>
    /// Maps each solution word to the first three integers of its JSON array.
    /// </summary>
    public Dictionary<string,int[]> solution;
    public String[] letters;
    public String[] extraWords;

    private static SimpleJSON.JSONNode levelDataJSON;

    public static void Load()
    {
        // Any language code not matched below keeps the English file.
        string assetPath = "LevelJSON";
        if (LocalizationManager.instance.GetCurrentLanguage() == "en")
        {
            assetPath = "LevelJSON";
        }
        if (LocalizationManager.instance.GetCurrentLanguage() == "de")
        {
            assetPath = "LevelJSON_de";
        }
        if (LocalizationManager.instance.GetCurrentLanguage() == "fr")
        {
            assetPath = "LevelJSON_fr";
        }
        if (LocalizationManager.instance.GetCurrentLanguage() == "it")
        {
            assetPath = "LevelJSON_it";
        }
        if (LocalizationManager.instance.GetCurrentLanguage() == "es")
        {
            assetPath = "LevelJSON_es";
        }
        if (LocalizationManager.instance.GetCurrentLanguage() == "ru")
        {
            assetPath = "LevelJSON_ru";
        }
        if (LocalizationManager.instance.GetCurrentLanguage() == "por")
        {
            assetPath = "LevelJSON_por";
        }
        Debug.Log(assetPath);
        // If no resource exists at the path, levelJSON is null and reading its text throws.
        TextAsset levelJSON = (TextAsset)Resources.Load(assetPath);
        levelDataJSON = SimpleJSON.JSON.Parse(levelJSON.text);
    }

    /// <summary>
    /// Builds a map from every level number to its full allwords list in one pass; keys that are
    /// not integers make Int32.Parse throw.
    /// </summary>
    public static Dictionary<int, List<string>> LoadExtraWords()
    {
        if (levelDataJSON == null)
        {
            Level.Load();
        }

        Dictionary<int, List<string>> retVal = new Dictionary<int, List<string>>();


        SimpleJSON.JSONNode data = levelDataJSON["data"];
        SimpleJSON.JSONNode levels = data["levels"];

        foreach (var key in levels.Keys)
        {
            SimpleJSON.JSONNode node = levels[key];


            SimpleJSON.JSONArray allWords = node["allwords"].AsArray;

            string[] extraWords = new string[allWords.Count];
            for (int i = 0; i < allWords.Count; i++)
            {
                extraWords[i] = allWords[i].Value;
            }
            retVal[Int32.Parse(key)] = new List<string>(extraWords);
        }

        return retVal;
        
    }

    public static Level LoadLevel(int levelNum)
    {
        if (levelDataJSON == null)
        {
            Level.Load();
        }

        SimpleJSON.JSONNode data = levelDataJSON["data"];
        SimpleJSON.JSONNode levels = data["levels"];

        SimpleJSON.JSONNode node = levels[levelNum.ToString()];

        Level retVal = new Level();
        SimpleJSON.JSONArray letters = node["letters"].AsArray;
        string[] letArr = new string[letters.Count];
        for (int i = 0; i < letters.Count; i++)
        {
            letArr[i] = letters[i].Value;
        }

        retVal.letters = letArr;

        SimpleJSON.JSONArray allWords = node["allwords"].AsArray;
        string[] extraWords = new string[allWords.Count];
        for (int i = 0; i < allWords.Count; i++)
        {
            extraWords[i] = allWords[i].Value;
        }
        retVal.extraWords = extraWords;

        SimpleJSON.JSONArray grid = node["grid"].AsArray;
        // Sized rows by rows from the outer array, so the data is taken to be square: shorter rows
        // leave null cells, and a row longer than the row count would index past the columns.
        string[,] realGrid = new string[grid.Count, grid.Count];
        for (int i = 0; i < grid.Count; i++)
        {
            SimpleJSON.JSONArray subArray = grid[i].AsArray;
            for (int j = 0; j < subArray.Count; j++)
            {
                // JSONNode converts implicitly to its string value here.
                realGrid[i, j] = subArray[j];
            }
        }
        retVal.grid = realGrid;

        SimpleJSON.JSONNode solution = node["solution"];

        Dictionary<string, int[]> solDict = new Dictionary<string, int[]>();


        foreach (string key in solution.Keys)
        {
            SimpleJSON.JSONArray arr = solution[key].AsArray;
            // Only the first three numbers of each entry are kept.
            solDict[key] = new int[] { arr[0], arr[1], arr[2] };
        }

        retVal.solution = solDict;
        retVal.number = levelNum;
        return retVal;
    }

    
}
