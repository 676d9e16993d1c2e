/*
 * Static store for progress through pack-based levels. It holds the ordered pack and chef-rank
 * tables, maps between pack numbers and global level numbers, and forwards progress reads and
 * writes to PlayerData, CurrentLevelData and ExtraWordsData. Setup must run first: it builds the
 * localized tables, initializes the stores, loads the extra-word lists and migrates version 1 save
 * data, then takes CurrentLevelNumber from progress. Level numbers are global and 1-based, and
 * each pack covers the next numberOfLevels of them in array order, so reordering or resizing a
 * pack shifts every later level. Flags such as removed ads, session count and data version live
 * directly in PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using System.IO;
using Facebook.Unity;
using UnityEngine.SocialPlatforms;
using UnityEngine.Purchasing;

public static class NewGameDataManager
{
    /// <summary>
    /// One pack of consecutive levels. Its level range is not stored; it is derived from the
    /// numberOfLevels of this pack and of every earlier pack in the packs array, and numberLetters
    /// is the count shown on its select button.
    /// </summary>
    public class Pack
    {
        public string name;
        public int numberOfLevels;
        public bool unlocked;
        public bool completed;
        public int numberLetters;
        public Pack(string name, int numberOfLevels, int numberLetters, bool unlocked=false, bool completed=false)
        {
            this.name = name;
            this.numberOfLevels = numberOfLevels;
            this.unlocked = unlocked;
            this.completed = completed;
            this.numberLetters = numberLetters;
        }
    }
    /// <summary>
    /// A rank title and the minimum chef points needed to hold it.
    /// </summary>
    public class Chef
    {
        public string title;
        public int unlockScore;
        public Chef(string title, int unlockScore)
        {
            this.title = title;
            this.unlockScore = unlockScore;
        }
    }
    /// <summary>
    /// Outcome of SolveLevel: whether the solved level was the last of its pack, the last of the
    /// game, or neither.
    /// </summary>
    public enum SolveResults
    {
        ENDPACK,
        ENDGAME,
        NEXTLEVEL,
        ALREADYSOLVED
    }
    /// <summary>
    /// Maps a global level number to its list of accepted extra words. Setup fills it, or
    /// GetMaxNumberExtraWords loads it on first use; Convert reads it without a null check, so it
    /// must be loaded before Convert runs.
    /// </summary>
    private static Dictionary<int, List<string>> extraWordsDictionary;

    /// <summary>
    /// Save-data format written by SetCurrentVersion; a save that reports version 1 triggers
    /// Convert.
    /// </summary>
    private static int dataVersion = 3;

    /// <summary>
    /// 1-based pack and level currently being viewed, shared with the UI: PackButton writes
    /// CurrentPackNumber and SolveLevel advances CurrentLevelNumber.
    /// </summary>
    public static int CurrentPackNumber = 1;
    public static int CurrentLevelNumber = 1;

    /// <summary>
    /// Default table used until LoadLanguage replaces it. Array order defines level numbering, so
    /// the first entry covers levels 1 to 5 and the second covers 6 to 15.
    /// </summary>
    private static Pack[] packs = new Pack[]
    {
        new Pack ("Chocolate Cake", 5, 3, true),
        new Pack ("Pound Cake",10, 4),
        new Pack ("Ice Cream Cake",10, 4),
        new Pack ("Coffee Cake", 20, 5),
        new Pack ("Red Velvet",20, 5),
        new Pack ("Cheesecake", 20, 5),
        new Pack ("Angel Cake", 20, 5),
        new Pack ("Banana Cake", 20, 5),
        new Pack ("Upside-down Cake",20, 6),
        new Pack ("Bundt Cake",20, 6),
        new Pack ("Birthday Cake",20, 6),
        new Pack ("Carrot Cake",20, 6),
        new Pack ("Apple Cake", 20, 6),
        new Pack ("Sponge Cake", 20, 6),
        new Pack ("Cookie Cake", 20, 6),
        new Pack ("King Cake", 20, 7),
        new Pack ("Princess Cake", 20, 7),
        new Pack ("Wedding Cake", 20, 7),
        new Pack ("Rum Cake", 20, 7),
        new Pack ("Coconut Cake", 20, 7),
        new Pack ("Butter Cake", 20, 7),
        new Pack ("Strawberry Cake", 20, 7),
        new Pack ("Fruitcake", 20, 7),
        new Pack ("Boston Cream Pie", 20, 7),
        new Pack ("Strawberry Cake", 20, 7),
        new Pack ("Tiramisu", 20, 7),
    };

    /// <summary>
    /// Thresholds must stay in ascending order, because GetChefLevelIdx stops at the first
    /// threshold above the player's points.
    /// </summary>
    private static Chef[] chefLevels = new Chef[]
    {
        new Chef("Novice Baker", 0),
        new Chef("Newbie Baker", 10),
        new Chef("Beginner Baker", 29),
        new Chef("Rookie Baker", 71),
        new Chef("Apprentice Baker", 178),
        new Chef("Intermediate Baker", 322),
        new Chef("Proficient Baker", 522),
        new Chef("Talented Baker", 771),
        new Chef("Skilled Baker", 1073),
        new Chef("Whiz Baker", 1387),
        new Chef("Experienced Baker", 1541),
        new Chef("Advanced Baker", 1747),
        new Chef("Professional Baker", 2002),
        new Chef("Senior Baker", 2309),
        new Chef("Expert Baker", 2665),
        new Chef("Distinguished Baker", 3074),
        new Chef("Top Baker", 3510),
        new Chef("Genius Baker", 3897),
        new Chef("Savant Baker", 4107),
        new Chef("Star Baker", 4399),
        new Chef("Super Star Baker", 4744),
        new Chef("Elite Baker", 5464),
        new Chef("Master Baker", 6346),
        new Chef("Supreme Baker", 6791),
        new Chef("Ultimate Baker", 7240),
        new Chef("Superhuman Baker", 10000),
    };

    public static void Setup()
    {
        // Order matters. The tables must exist before any level math, the three stores are set up
        // before Convert writes to them, and the extra-word table is loaded before Convert filters
        // migrated words against it.
        LoadLanguage();
        ExtraWordsData.Setup();
        CurrentLevelData.Setup();

        PlayerData.Setup();
        CurrentLevelNumber = PlayerData.GetLevelNumber();

        extraWordsDictionary = Level.LoadExtraWords();

        Convert();

        // Read again because Convert may have overwritten the stored progress level with the
        // migrated one.
        CurrentLevelNumber = GetLevelNumber();
    }

    public static bool HasMadePurchase()
    {
        // A missing key reads as 0, so with no purchase flag stored this returns false.
        return PlayerPrefs.GetInt("HasPurchased") == 1;
    }

    /// <summary>
    /// Rebuilds packs and chefLevels from LocalizationManager, which must already be loaded.
    /// English gets 30 packs (5 + 10 + 10 + 27 × 20 = 565 levels) and 30 ranks, while other
    /// languages get 26 packs (485 levels) and 26 ranks, so GetLastLevel and rank lookups depend on
    /// the language.
    /// </summary>
    public static void LoadLanguage()
    {
        if (LocalizationManager.instance.GetCurrentLanguage() == "en")
        {
            // Only this branch adds the four trailing packs and the extra ranks, and their names
            // are fixed, untranslated strings.
            packs = new Pack[]
            {
                new Pack (LocalizationManager.instance.GetLocalizedValue("pack1"), 5, 3, true),
                new Pack (LocalizationManager.instance.GetLocalizedValue("pack2"),10, 4),
                new Pack (LocalizationManager.instance.GetLocalizedValue("pack3"),10, 4),
                new Pack (LocalizationManager.instance.GetLocalizedValue("pack4"), 20, 5),
                new Pack (LocalizationManager.instance.GetLocalizedValue("pack5"),20, 5),
                new Pack (LocalizationManager.instance.GetLocalizedValue("pack6"), 20, 5),
                new Pack (LocalizationManager.instance.GetLocalizedValue("pack7"), 20, 5),
                new Pack (LocalizationManager.instance.GetLocalizedValue("pack8"), 20, 5),
                new Pack (LocalizationManager.instance.GetLocalizedValue("pack9"),20, 6),
                new Pack (LocalizationManager.instance.GetLocalizedValue("pack10"),20, 6),
                new Pack (LocalizationManager.instance.GetLocalizedValue("pack11"),20, 6),
                new Pack (LocalizationManager.instance.GetLocalizedValue("pack12"),20, 6),
                new Pack (LocalizationManager.instance.GetLocalizedValue("pack13"), 20, 6),
                new Pack (LocalizationManager.instance.GetLocalizedValue("pack14"), 20, 6),
                new Pack (LocalizationManager.instance.GetLocalizedValue("pack15"), 20, 6),
                new Pack (LocalizationManager.instance.GetLocalizedValue("pack16"), 20, 7),
                new Pack (LocalizationManager.instance.GetLocalizedValue("pack17"), 20, 7),
                new Pack (LocalizationManager.instance.GetLocalizedValue("pack18"), 20, 7),
                new Pack (LocalizationManager.instance.GetLocalizedValue("pack19"), 20, 7),
                new Pack (LocalizationManager.instance.GetLocalizedValue("pack20"), 20, 7),
                new Pack (LocalizationManager.instance.GetLocalizedValue("pack21"), 20, 7),
                new Pack (LocalizationManager.instance.GetLocalizedValue("pack22"), 20, 7),
                new Pack (LocalizationManager.instance.GetLocalizedValue("pack23"), 20, 7),
                new Pack (LocalizationManager.instance.GetLocalizedValue("pack24"), 20, 7),
                new Pack (LocalizationManager.instance.GetLocalizedValue("pack25"), 20, 7),
                new Pack (LocalizationManager.instance.GetLocalizedValue("pack26"), 20, 7),
                new Pack ("Raspberry Cake", 20, 7),
                new Pack ("Vanilla Cake", 20, 7),
                new Pack ("Lemon Cake", 20, 7),
                new Pack ("Blueberry Cake", 20, 7),
            };

            // The first threshold of 0 means any non-negative point total holds at least the first
            // rank.
            chefLevels = new Chef[]
            {
                new Chef(LocalizationManager.instance.GetLocalizedValue("novice_baker"), 0),
                new Chef(LocalizationManager.instance.GetLocalizedValue("newbie_baker"), 10),
                new Chef(LocalizationManager.instance.GetLocalizedValue("beginner_baker"), 29),
                new Chef(LocalizationManager.instance.GetLocalizedValue("rookie_baker"), 71),
                new Chef(LocalizationManager.instance.GetLocalizedValue("apprentice_baker"), 178),
                new Chef(LocalizationManager.instance.GetLocalizedValue("intermediate_baker"), 322),
                new Chef(LocalizationManager.instance.GetLocalizedValue("proficient_baker"), 522),
                new Chef(LocalizationManager.instance.GetLocalizedValue("talented_baker"), 771),
                new Chef(LocalizationManager.instance.GetLocalizedValue("skilled_baker"), 1073),
                new Chef(LocalizationManager.instance.GetLocalizedValue("whiz_baker"), 1387),
                new Chef(LocalizationManager.instance.GetLocalizedValue("experienced_baker"), 1541),
                new Chef(LocalizationManager.instance.GetLocalizedValue("advanced_baker"), 1747),
                new Chef(LocalizationManager.instance.GetLocalizedValue("professional_baker"), 2002),
                new Chef(LocalizationManager.instance.GetLocalizedValue("senior_baker"), 2309),
                new Chef(LocalizationManager.instance.GetLocalizedValue("expert_baker"), 2665),
                new Chef(LocalizationManager.instance.GetLocalizedValue("distinguished_baker"), 3074),
                new Chef(LocalizationManager.instance.GetLocalizedValue("top_baker"), 3510),
                new Chef(LocalizationManager.instance.GetLocalizedValue("genius_baker"), 3897),
                new Chef(LocalizationManager.instance.GetLocalizedValue("savant_baker"), 4107),
                new Chef(LocalizationManager.instance.GetLocalizedValue("star_baker"), 4399),
                new Chef(LocalizationManager.instance.GetLocalizedValue("super_star_baker"), 4744),
                new Chef(LocalizationManager.instance.GetLocalizedValue("elite_baker"), 5464),
                new Chef(LocalizationManager.instance.GetLocalizedValue("master_baker"), 6346),
                new Chef(LocalizationManager.instance.GetLocalizedValue("supreme_baker"), 6791),
                new Chef(LocalizationManager.instance.GetLocalizedValue("ultimate_baker"), 7240),
                new Chef(LocalizationManager.instance.GetLocalizedValue("superhuman_baker"), 7750),
                new Chef("Amazing Baker", 8250),
                new Chef("Worldclass Baker", 8750),
                new Chef("Magic Baker", 9250),
                new Chef(LocalizationManager.instance.GetLocalizedValue("superhuman_baker"), 10000),
            };
        }
        else
        {
            packs = new Pack[]
            {
                new Pack (LocalizationManager.instance.GetLocalizedValue("pack1"), 5, 3, true),
                new Pack (LocalizationManager.instance.GetLocalizedValue("pack2"), 10, 4),
                new Pack (LocalizationManager.instance.GetLocalizedValue("pack3"),10, 4),
                new Pack (LocalizationManager.instance.GetLocalizedValue("pack4"), 20, 5),
                new Pack (LocalizationManager.instance.GetLocalizedValue("pack5"), 20, 5),
                new Pack (LocalizationManager.instance.GetLocalizedValue("pack6"), 20, 5),
                new Pack (LocalizationManager.instance.GetLocalizedValue("pack7"),20, 5),
                new Pack (LocalizationManager.instance.GetLocalizedValue("pack8"),20, 5),
                new Pack (LocalizationManager.instance.GetLocalizedValue("pack9"), 20, 6),
                new Pack (LocalizationManager.instance.GetLocalizedValue("pack10"),20, 6),
                new Pack (LocalizationManager.instance.GetLocalizedValue("pack11"),20, 6),
                new Pack (LocalizationManager.instance.GetLocalizedValue("pack12"),20, 6),
                new Pack (LocalizationManager.instance.GetLocalizedValue("pack13"), 20, 6),
                new Pack (LocalizationManager.instance.GetLocalizedValue("pack14"), 20, 6),
                new Pack (LocalizationManager.instance.GetLocalizedValue("pack15"), 20, 6),
                new Pack (LocalizationManager.instance.GetLocalizedValue("pack16"), 20, 7),
                new Pack (LocalizationManager.instance.GetLocalizedValue("pack17"), 20, 7),
                new Pack (LocalizationManager.instance.GetLocalizedValue("pack18"), 20, 7),
                new Pack (LocalizationManager.instance.GetLocalizedValue("pack19"), 20, 7),
                new Pack (LocalizationManager.instance.GetLocalizedValue("pack20"), 20, 7),
                new Pack (LocalizationManager.instance.GetLocalizedValue("pack21"), 20, 7),
                new Pack (LocalizationManager.instance.GetLocalizedValue("pack22"), 20, 7),
                new Pack (LocalizationManager.instance.GetLocalizedValue("pack23"), 20, 7),
                new Pack (LocalizationManager.instance.GetLocalizedValue("pack24"), 20, 7),
                new Pack (LocalizationManager.instance.GetLocalizedValue("pack25"), 20, 7),
                new Pack (LocalizationManager.instance.GetLocalizedValue("pack26"), 20, 7)
            };

            chefLevels = new Chef[]
            {
                new Chef(LocalizationManager.instance.GetLocalizedValue("novice_baker"), 0),
                new Chef(LocalizationManager.instance.GetLocalizedValue("newbie_baker"), 10),
                new Chef(LocalizationManager.instance.GetLocalizedValue("beginner_baker"), 29),
                new Chef(LocalizationManager.instance.GetLocalizedValue("rookie_baker"), 71),
                new Chef(LocalizationManager.instance.GetLocalizedValue("apprentice_baker"), 178),
                new Chef(LocalizationManager.instance.GetLocalizedValue("intermediate_baker"), 322),
                new Chef(LocalizationManager.instance.GetLocalizedValue("proficient_baker"), 522),
                new Chef(LocalizationManager.instance.GetLocalizedValue("talented_baker"), 771),
                new Chef(LocalizationManager.instance.GetLocalizedValue("skilled_baker"), 1073),
                new Chef(LocalizationManager.instance.GetLocalizedValue("whiz_baker"), 1387),
                new Chef(LocalizationManager.instance.GetLocalizedValue("experienced_baker"), 1541),
                new Chef(LocalizationManager.instance.GetLocalizedValue("advanced_baker"), 1747),
                new Chef(LocalizationManager.instance.GetLocalizedValue("professional_baker"), 2002),
                new Chef(LocalizationManager.instance.GetLocalizedValue("senior_baker"), 2309),
                new Chef(LocalizationManager.instance.GetLocalizedValue("expert_baker"), 2665),
                new Chef(LocalizationManager.instance.GetLocalizedValue("distinguished_baker"), 3074),
                new Chef(LocalizationManager.instance.GetLocalizedValue("top_baker"), 3510),
                new Chef(LocalizationManager.instance.GetLocalizedValue("genius_baker"), 3897),
                new Chef(LocalizationManager.instance.GetLocalizedValue("savant_baker"), 4107),
                new Chef(LocalizationManager.instance.GetLocalizedValue("star_baker"), 4399),
                new Chef(LocalizationManager.instance.GetLocalizedValue("super_star_baker"), 4744),
                new Chef(LocalizationManager.instance.GetLocalizedValue("elite_baker"), 5464),
                new Chef(LocalizationManager.instance.GetLocalizedValue("master_baker"), 6346),
                new Chef(LocalizationManager.instance.GetLocalizedValue("supreme_baker"), 6791),
                new Chef(LocalizationManager.instance.GetLocalizedValue("ultimate_baker"), 7240),
                new Chef(LocalizationManager.instance.GetLocalizedValue("superhuman_baker"), 10000),
            };
        }
    }
    /// <summary>
    /// Counts the accepted extra words for a global level, loading the table if Setup has not run
    /// yet; a level with no entry yields 0.
    /// </summary>
    public static int GetMaxNumberExtraWords(int level)
    {
        if(extraWordsDictionary == null)
        {
            extraWordsDictionary = Level.LoadExtraWords();
        }

        if (extraWordsDictionary.ContainsKey(level))
        {
            return extraWordsDictionary[level].Count;
        }
        return 0;
    }
    /// <summary>
    /// Grid storage is delegated to CurrentLevelData under the given level number.
    /// </summary>
    public static void SetGrid(int levelNum, string[,] grid)
    {
        CurrentLevelData.SetGrid(levelNum, grid);
    }
    public static string[,] GetGrid(int levelNum)
    {
        return CurrentLevelData.GetGrid(levelNum);
    }
    /// <summary>
    /// Converts a 1-based pack number into an array index. Numbers of 0 or less, or above
    /// packs.Length, return null, which callers must check before use.
    /// </summary>
    public static NewGameDataManager.Pack GetPack(int packNum)
    {
        if(packNum - 1 >= 0 && packNum - 1 < packs.Length)
        {
            return packs[packNum - 1];
        }
        return null;
    }
    public static NewGameDataManager.Pack GetCurrentPack()
    {
        return GetPack(CurrentPackNumber);
    }
    /// <summary>
    /// A pack counts as completed once the progress level has reached its final level number. For
    /// example, pack 2 ends at level 15, so progress of 15 or more returns true.
    /// </summary>
    public static bool IsPackCompleted(int packNum)
    {
        int[] levelNumbersForPack = GetLevelNumbersForPack(packNum);
        if(levelNumbersForPack != null && levelNumbersForPack.Length > 0)
        {
            return levelNumbersForPack[levelNumbersForPack.Length - 1] <= PlayerData.GetLevelNumber();
        }
        return false;
    }
    /// <summary>
    /// A pack is unlocked once progress reaches its first level. Pack 1 starts at level 1, so it is
    /// unlocked for any progress of at least 1.
    /// </summary>
    public static bool IsPackUnlocked(int packNum)
    {
        int[] levelNumbersForPack = GetLevelNumbersForPack(packNum);
        if (levelNumbersForPack != null && levelNumbersForPack.Length > 0)
        {
            return levelNumbersForPack[0] <= PlayerData.GetLevelNumber();
        }
        return false;
    }
    /// <summary>
    /// Builds the consecutive global level numbers of a 1-based pack by summing numberOfLevels over
    /// all earlier packs. For pack 3, start = 5 + 10 = 15 and pack 3 has 10 levels, so the result
    /// runs from 16 to 25.
    /// </summary>
    public static int[] GetLevelNumbersForPack(int packNum)
    {
        // Switches to a 0-based index so it can be compared with i.
        packNum--;
        int start = 0;
        Pack pack = packs[0];
        for (int i = 0; i < packs.Length;i++)
        {
            // Only packs before the target add to the offset, and the loop stops at the target.
            if(i < packNum)
            {
                start += packs[i].numberOfLevels;
            }
            if(i == packNum)
            {
                pack = packs[i];
                break;
            }
        }
        int[] levelNums = new int[pack.numberOfLevels];
        for (int i = 0; i < pack.numberOfLevels; i++)
        {
            levelNums[i] = i + start + 1;
        }
        return levelNums;
    }
    /// <summary>
    /// Returns the live array, so any change to its Pack objects is seen by every later lookup.
    /// </summary>
    public static Pack[] GetPacks()
    {
        return packs;
    }
    /// <summary>
    /// Points are stored in PlayerData, and the rank lookups below read them back through
    /// PlayerData.GetChefPoints.
    /// </summary>
    public static void AddChefPoints(int amount)
    {
        PlayerData.AddChefPoints(amount);
    }
    public static int GetChefPoints()
    {
        return PlayerData.GetChefPoints();
    }
    public static int GetLevelNumber()
    {
        return PlayerData.GetLevelNumber();
    }
    /// <summary>
    /// Stars are stored in PlayerData; Convert seeds them from the legacy Gems value.
    /// </summary>
    public static int GetStars()
    {
       return PlayerData.GetStars();
    }
    public static void UseStars(int amount)
    {
        PlayerData.UseStars(amount);
    }
    public static void AddStars(int amount)
    {
      PlayerData.AddStars(amount);
    }
    public static void SetFoundExtraWords(int levelNum, List<string> words)
    {
        ExtraWordsData.SetFoundExtraWords(levelNum, words);
    }
    public static List<string> GetFoundExtraWords(int levelNum)
    {
        return ExtraWordsData.GetFoundExtraWords(levelNum);
    }
    /// <summary>
    /// Walks the packs, tracking the first level number of each, and returns the first pack whose
    /// range extends past levelNum. For level 16, pack 1 covers 1–5 and pack 2 covers 6–15, and 16
    /// &lt; 16 + 10 holds, so the result is 3. Levels past the end return packs.Length, and levels
    /// below 1 return 1.
    /// </summary>
    public static int GetPackForLevel(int levelNum)
    {
        int startLevelNum = 1;
        for (int i = 0; i < packs.Length; i++)
        {
            if (levelNum < startLevelNum + packs[i].numberOfLevels)
            {
                return i + 1;
            }
            startLevelNum += packs[i].numberOfLevels;
        }
        return packs.Length;
    }
    /// <summary>
    /// Clamps the rank index into the table before reading the title.
    /// </summary>
    public static string GetChefLevelName()
    {
        int currentChefLevelIdx = GetChefLevelIdx();
        if(currentChefLevelIdx >= chefLevels.Length)
        {
            return chefLevels[chefLevels.Length - 1].title;
        }
        if(currentChefLevelIdx < 0)
        {
            return chefLevels[0].title;
        }
        return chefLevels[currentChefLevelIdx].title;
    }
    /// <summary>
    /// Returns the threshold of the rank the player holds now.
    /// </summary>
    public static int GetChefLevelUnlock()
    {
        int currentChefLevelIdx = GetChefLevelIdx();
        if (currentChefLevelIdx < chefLevels.Length)
        {
            return chefLevels[currentChefLevelIdx].unlockScore;
        }
        return -1;
    }
    /// <summary>
    /// Returns the threshold of the following rank, or -1 once the player holds the last one. With
    /// 30 points the player is at index 2 (threshold 29), so this returns 71.
    /// </summary>
    public static int GetNextChefLevelUnlock()
    {
        int currentChefLevelIdx = GetChefLevelIdx();
        if (currentChefLevelIdx + 1 < chefLevels.Length)
        {
            return chefLevels[currentChefLevelIdx + 1].unlockScore;
        }
        return -1;
    }
    /// <summary>
    /// Handles a finished level. Grid reset and the point reward happen only when levelNum equals
    /// the progress level, so replaying an earlier level earns nothing. The result is ENDGAME for
    /// the last level and ENDPACK when levelNum + 1 falls in another pack (level 5 gives ENDPACK
    /// because level 6 is in pack 2); otherwise it is NEXTLEVEL.
    /// </summary>
    public static SolveResults SolveLevel(int levelNum, int points)
    {
        SolveResults res = SolveResults.NEXTLEVEL;
        // The pack is taken before any counter moves, so the comparison below uses the solved
        // level's own pack.
        int currentPackNum = GetPackForLevel(levelNum);
        if(levelNum == PlayerData.GetLevelNumber())
        {
            CurrentLevelData.SetGrid(-1, null);

            PlayerData.AddChefPoints(points);
        }

        if (levelNum == GetLastLevel())
        {
            res = SolveResults.ENDGAME;
        }
        else if (GetPackForLevel(levelNum + 1) != currentPackNum)
        {
            res = SolveResults.ENDPACK;
        }

        // On ENDGAME nothing advances, and both progress and CurrentLevelNumber stay on the final
        // level. Otherwise the viewed level always moves on, but stored progress moves only if
        // this was the progress level.
        if (res != SolveResults.ENDGAME)
        {
            if(levelNum == PlayerData.GetLevelNumber())
            {
                PlayerData.IncLevelNumber();
            }
            CurrentLevelNumber++;
        }
        return res;
    }

    public static bool HasRemovedAds()
    {
        // The flag defaults to 0, so only a stored nonzero value counts as removed.
        int res = PlayerPrefs.GetInt("removedAds", 0);
        if(res == 0)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    public static void RemoveAds()
    {
        PlayerPrefs.SetInt("removedAds", 1);
        // Writes the flag to disk at once instead of waiting for the app to quit.
        PlayerPrefs.Save();
    }

    public static void IncSessions()
    {
        // Defaults to 1 when no count is stored, so the first call writes 2.
        int sessions = PlayerPrefs.GetInt("sessionCount", 1);
        PlayerPrefs.SetInt("sessionCount", sessions + 1);
        PlayerPrefs.Save();
    }
    public static int GetSessions()
    {
        return PlayerPrefs.GetInt("sessionCount", 1);
    }

    /// <summary>
    /// Returns 1 only when the legacy GameData.gd file exists and dataVersion was never recorded.
    /// Otherwise it returns the stored value, or the current dataVersion (3) when none is stored,
    /// which keeps Convert from running on a fresh install.
    /// </summary>
    public static int GetCurrentVersion()
    {
        if (File.Exists(Application.persistentDataPath + "/GameData.gd") && !PlayerPrefs.HasKey("dataVersion"))
        {
            return 1;
        }
        return PlayerPrefs.GetInt("dataVersion", dataVersion);
    }

    /// <summary>
    /// Marks the save as current, so Convert does not run again on later launches.
    /// </summary>
    public static void SetCurrentVersion()
    {
        PlayerPrefs.SetInt("dataVersion", dataVersion);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Returns the index of the highest rank whose threshold is at most the player's points,
    /// assuming ascending thresholds. With 30 points, the thresholds 0, 10 and 29 are not above 30
    /// but 71 is, so it returns 2. Running off the end returns the last index, so the result stays
    /// between 0 and chefLevels.Length - 1.
    /// </summary>
    private static int GetChefLevelIdx()
    {
        int currentIdx = 0;
        for(int i =0; i < chefLevels.Length; i++)
        {
            if(chefLevels[i].unlockScore > PlayerData.GetChefPoints())
            {
                return currentIdx;
            }
            currentIdx = i; 
        }
        return currentIdx;
    }

    /// <summary>
    /// Returns the last global level number of the final pack: 565 with the English tables and 485
    /// otherwise.
    /// </summary>
    public static int GetLastLevel()
    {
        int[] levels = GetLevelNumbersForPack(packs.Length);
        return levels[levels.Length - 1];
    }

    /// <summary>
    /// Migrates a version 1 save from GameDataManager into the newer stores: the ad flag, the
    /// session count, the progress level and its saved grid, chef points, gems as stars, and found
    /// extra words.
    /// </summary>
    private static void Convert()
    {
        if(GetCurrentVersion() == 1)
        {
            Debug.Log("converting from version 1");
            GameDataManager.Setup();
            GameDataManager manager = GameDataManager.Instance;
            // If Instance is null after its Setup, nothing is copied, but the version is still set
            // below, so migration is attempted only once.
            if (manager != null)
            {
                if (manager.RemovedAds)
                {
                    RemoveAds();
                }

                PlayerPrefs.SetInt("sessionCount", manager.NumberSessions);
                PlayerPrefs.Save();

                PlayerData.SetLevelNumber(manager.LevelNumber);

                if(manager.GetGrid(manager.LevelNumber) != null)
                {
                    CurrentLevelData.SetGrid(manager.LevelNumber, manager.GetGrid(manager.LevelNumber));
                }

                PlayerData.SetChefPoints(manager.ChefPoints);
                PlayerData.SetStars(manager.Gems);

                // The upper bound comes from the current tables, so it depends on the language
                // chosen by LoadLanguage.
                int maxNum = GetLastLevel();

                for(int i = 1; i <= maxNum; i++)
                {
                    List<string> extraWords = manager.GetExtraWords(i);
                    List<string> foundWords = new List<string>();
                    // Only levels that have legacy extra words are written. Legacy words missing
                    // from the current list for that level are dropped, so a level whose words all
                    // vanished, or that has no entry in extraWordsDictionary, is saved with an
                    // empty list.
                    if (extraWords.Count > 0)
                    {
                        if(extraWordsDictionary.ContainsKey(i))
                        {                            
                            foreach(string word in extraWords)
                            {
                                if (extraWordsDictionary[i].Contains(word))
                                {
                                    foundWords.Add(word);
                                }
                            }
                        }
                        SetFoundExtraWords(i, foundWords);
                    }
                }
            }
            SetCurrentVersion();
        }
    }
}
