using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The revealed letters of the one level in progress, kept in a JSON file per language.
/// </summary>
public static class CurrentLevelData
{
    public static void Setup()
    {
    }

    /// <summary>
    /// A levelNum of -1 with a null grid clears the saved grid.
    /// </summary>
    public static void SetGrid(int levelNum, string[,] grid)
    {
        LevelGridData data = new LevelGridData{levelNum=levelNum};
        if(grid != null)
        {
            data.rows = grid.GetLength(0);
            data.cols = grid.GetLength(1);
            data.cells = new List<string>();
            foreach(string cell in grid)
            {
                data.cells.Add(cell);
            }
        }
        File.WriteAllText(FormatFile(), JsonUtility.ToJson(data));
    }

    /// <summary>
    /// Null unless the saved grid belongs to levelNum.
    /// </summary>
    public static string[,] GetGrid(int levelNum)
    {
        LevelGridData data = Load();
        if(data == null || data.levelNum != levelNum || data.cells == null || data.cells.Count != data.rows * data.cols)
        {
            return null;
        }
        string[,] grid = new string[data.rows, data.cols];
        for(int i = 0; i < data.cells.Count; i++)
        {
            grid[i / data.cols, i % data.cols] = data.cells[i];
        }
        return grid;
    }

    private static LevelGridData Load()
    {
        if(File.Exists(FormatFile()))
        {
            try
            {
                return JsonUtility.FromJson<LevelGridData>(File.ReadAllText(FormatFile()));
            }
            catch
            {
            }
        }
        return null;
    }

    private static string FormatFile()
    {
        string lang = string.Empty;
        // English keeps the name without a language code, like ExtraWordsData's files.
        if(LocalizationManager.instance.GetCurrentLanguage() != "en")
        {
            lang = LocalizationManager.instance.GetCurrentLanguage();
        }
        return Application.persistentDataPath + "/CurrentLevel" + lang + ".gd";
    }

    /// <summary>
    /// The grid row by row in one flat list, since a two-dimensional array does not serialize.
    /// </summary>
    [System.Serializable]
    private class LevelGridData
    {
        public int levelNum = -1;
        public int rows;
        public int cols;
        public List<string> cells;
    }
}
