using System;
using UnityEngine;

/// <summary>In-process set-up: a fresh data folder, the language loaded and the game's data set up, as the start does.</summary>
public static class Game
{
    public static string Fresh(string lang = "en")
    {
        string folder = Run.NewFolder();
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", folder);
        if (LocalizationManager.instance == null)
        {
            new GameObject("LocalizationManager").AddComponent<LocalizationManager>();
        }
        LocalizationManager.instance.LoadLocalizedText(lang);
        Level.Load();
        NewGameDataManager.Setup();
        return folder;
    }
}
