/*
 * Checks save conversion, session tracking and the game's core rules, mostly by calling the game's
 * static managers in-process on a fresh data folder from Game.Fresh. Conversion and session starts
 * also run the built console player as a separate process through Run.Player, on the same folder.
 * PlayerPrefs, singletons, static managers and Console.Error are shared by every test in the
 * process. Tests therefore rebuild or restore that state themselves, and Run.cs turns off parallel
 * test runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static NewGameDataManager;
using Deco = DecorationsManager;

/// <summary>The old save's conversion and the session tracking, then the rules the game rests on, calling the game's classes in-process.</summary>
public class RuleTests
{
    /// <summary>
    /// Returns everything written to Console.Error while the action runs. The original writer is
    /// put back in finally, so a throwing action cannot leave later tests writing into this
    /// StringWriter.
    /// </summary>
    static string Err(Action action)
    {
        StringWriter err = new StringWriter();
        TextWriter old = Console.Error;
        Console.SetError(err);
        try { action(); } finally { Console.SetError(old); }
        return err.ToString();
    }

    /// <summary>The old manager is a process-wide singleton: forget it, as a new process would.</summary>
    static void ForgetOldManager() =>
        typeof(GameDataManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

    /// <summary>
    /// Writes a save through the old GameDataManager, then starts the player on that folder. Level
    /// 1 solved for 5 chef points becomes levelNumber 2 with chefPoints 5, and the old gems show up
    /// as 70 stars.
    /// </summary>
    [Fact]
    public void OldSaveIsConvertedOnceOnStart()
    {
        string folder = Game.Fresh();
        ForgetOldManager();
        GameDataManager old = GameDataManager.Instance;
        old.SetGrid(new string[,] { { "A" } }, 1);
        // Solving a level also drops its stored grid, which the next assert confirms.
        old.SolveLevel(1, 5);
        Assert.Null(old.GetGrid(1));
        old.AddGems(20);
        old.RemovedAds = true;
        // Two extra words are saved, but the check below only needs "TAR" in the converted file.
        old.SaveExtraWords(1, new List<string> { "TAR", "EAT" });
        GameDataManager.Save();
        // Forgetting the singleton again means the player process is the only thing that reads the
        // save. With no "dataVersion" key, the save counts as not yet converted.
        ForgetOldManager();
        Assert.False(PlayerPrefs.HasKey("dataVersion"));

        string output = Run.Player("show", folder);
        Assert.Contains("converting from version 1", output);
        Assert.Contains("gemText: 70", output);
        Assert.Contains("[\"TAR\"]", File.ReadAllText(Path.Combine(folder, "ExtraWordsLevel1.gd")));
        Assert.Equal("{\"levelNumber\":2,\"stars\":70,\"chefPoints\":5}", File.ReadAllText(Path.Combine(folder, "PlayerData.gd")));
        // A second start on the same folder must not convert again. The carried-over ad removal
        // must also keep the banner away.
        string again = Run.Player("quit", folder);
        Assert.DoesNotContain("converting from version 1", again);
        Assert.DoesNotContain("[ads] banner", again);
    }

    /// <summary>
    /// The session manager should end a session only when the last recorded time is more than
    /// thirty minutes back, not on every focus loss.
    /// </summary>
    [Fact]
    public void SessionEndsOnlyAfterThirtyMinutesAway()
    {
        string folder = Game.Fresh();
        new GameObject("SessionManager").AddComponent<SessionManager>();
        // One engine step lets the new component start before focus events are sent.
        EngineLoop.Step();
        Assert.DoesNotContain("SessionEnd", Err(() =>
        {
            EngineLoop.Broadcast("OnApplicationFocus", false);
            EngineLoop.Broadcast("OnApplicationFocus", true);
        }));
        // The saved session's last time is 31 minutes ago, so the next focus gain ends it.
        SaveSession(folder);
        Assert.Contains("[analytics] SessionEnd", Err(() => EngineLoop.Broadcast("OnApplicationFocus", true)));

        // A start keeps the saved session; a first start's first focus ends none.
        string away = Run.NewFolder();
        SaveSession(away);
        // The saved session began 40 minutes ago and was last seen 31 minutes ago, so the reported
        // length is 40 - 31 = 9 minutes.
        Assert.Contains("SessionEnd Time(mins)=9 ", Run.Player("focus on", away));
        // A new folder with no session file must not report an end on the first focus.
        Assert.DoesNotContain("SessionEnd", Run.Player("focus on"));
    }

    /// <summary>
    /// Writes the session file that SessionManager reads. It holds four ints (0, 0, 0, 1), then a
    /// start time 40 minutes back and a last time 31 minutes back, both as DateTime.ToBinary
    /// values.
    /// </summary>
    static void SaveSession(string folder)
    {
        DateTime now = DateTime.Now;
        using BinaryWriter saved = new BinaryWriter(File.Create(Path.Combine(folder, "sessionData.gd")));
        saved.Write(0); saved.Write(0); saved.Write(0); saved.Write(1);
        saved.Write(now.AddMinutes(-40).ToBinary());
        saved.Write(now.AddMinutes(-31).ToBinary());
    }

    /// <summary>
    /// Packs have fixed level ranges: pack 1 is levels 1 to 5 and pack 3 is 16 to 25. Any level
    /// past the end maps to the last pack. English has 30 packs ending at level 565, German 26
    /// packs ending at 485.
    /// </summary>
    [Fact]
    public void PacksNumberTheirLevelsPerLanguage()
    {
        Game.Fresh();
        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, GetLevelNumbersForPack(1));
        Assert.Equal(Enumerable.Range(16, 10), GetLevelNumbersForPack(3));
        Assert.Equal((1, 2, 30), (GetPackForLevel(5), GetPackForLevel(6), GetPackForLevel(9999)));
        Assert.Equal((30, 565), (GetPacks().Length, GetLastLevel()));
        Assert.Equal((true, false, false), (IsPackUnlocked(1), IsPackUnlocked(2), IsPackCompleted(1)));
        // Reaching level 6 unlocks pack 2 and counts pack 1 as completed.
        PlayerData.SetLevelNumber(6);
        Assert.Equal((true, true, false), (IsPackUnlocked(2), IsPackCompleted(1), IsPackCompleted(2)));
        Game.Fresh("de");
        Assert.Equal((26, 485, 26), (GetPacks().Length, GetLastLevel(), GetPackForLevel(9999)));
    }

    /// <summary>
    /// Chef points and progress change only when the solved level is the current furthest one.
    /// Solving 1 with 3 points, then 5 with 4 points, gives level 6 and 7 points.
    /// </summary>
    [Fact]
    public void SolvingAdvancesOnlyTheFurthestLevel()
    {
        Game.Fresh();
        Assert.Equal(SolveResults.NEXTLEVEL, SolveLevel(1, 3));
        PlayerData.SetLevelNumber(5);
        Assert.Equal(SolveResults.ENDPACK, SolveLevel(5, 4));
        Assert.Equal((6, 7), (GetLevelNumber(), GetChefPoints()));
        CurrentLevelData.SetGrid(6, new string[,] { { "A" } });
        // Replaying level 2 for 10 points leaves level, points and the saved level-6 grid
        // unchanged.
        Assert.Equal(SolveResults.NEXTLEVEL, SolveLevel(2, 10));
        Assert.Equal((6, 7), (GetLevelNumber(), GetChefPoints()));
        Assert.NotNull(CurrentLevelData.GetGrid(6));
        PlayerData.SetLevelNumber(565);
        CurrentLevelData.SetGrid(565, new string[,] { { "A" } });
        // The last level ends the game without moving past 565. It adds its 1 point (7 + 1 = 8)
        // and clears its grid.
        Assert.Equal(SolveResults.ENDGAME, SolveLevel(565, 1));
        Assert.Equal((565, 8), (GetLevelNumber(), GetChefPoints()));
        Assert.Null(CurrentLevelData.GetGrid(565));
    }

    /// <summary>
    /// Each rank covers a point range given by its unlock value and the next rank's unlock value.
    /// The thresholds are 0, 10, 29 and 71, so 28 points is still Newbie. The top rank starts at
    /// 10000 and reports -1 as its next unlock.
    /// </summary>
    [Fact]
    public void RanksFollowChefPoints()
    {
        Game.Fresh();
        (string, int, int) Rank(int points)
        {
            PlayerData.SetChefPoints(points);
            return (GetChefLevelName(), GetChefLevelUnlock(), GetNextChefLevelUnlock());
        }
        Assert.Equal(("Novice Baker", 0, 10), Rank(0));
        Assert.Equal(("Newbie Baker", 10, 29), Rank(28));
        Assert.Equal(("Beginner Baker", 29, 71), Rank(29));
        (string, int, int) top = Rank(20000);
        Assert.Equal((10000, -1), (top.Item2, top.Item3));
    }

    /// <summary>
    /// Builds a board for a level from its loaded data, passing null as the first Setup argument.
    /// </summary>
    static CrosswordBoard Board(int level)
    {
        CrosswordBoard board = new GameObject("board").AddComponent<CrosswordBoard>();
        board.Setup(null, Level.LoadLevel(level));
        return board;
    }

    /// <summary>
    /// A grid saved under level 2 is not used by a level-1 board. An unknown word or an empty one
    /// gives -1. A lowercase word is accepted and a repeat of it gives 0. "TAR" gives 1 the first
    /// time and 2 after that.
    /// </summary>
    [Fact]
    public void BoardJudgesWordsHintsAndRestoresProgress()
    {
        Game.Fresh();
        NewGameDataManager.SetGrid(2, Level.LoadLevel(1).grid);
        CrosswordBoard board = Board(1);
        Assert.Equal((-1, -1), (board.CheckWord("TRA"), board.CheckWord("")));
        Assert.Equal((3, 0), (board.CheckWord("rat"), board.CheckWord("RAT")));
        Assert.Equal((1, 2), (board.CheckWord("TAR"), board.CheckWord("TAR")));

        // Clears the saved grid so the hint board starts empty. After three hints, "ART" is
        // already filled and gives 0.
        NewGameDataManager.SetGrid(-1, null);
        board = Board(1);
        Assert.True(board.GiveHint() && board.GiveHint() && board.GiveHint());
        Assert.Equal(0, board.CheckWord("ART"));

        // A fresh board restores what the previous one saved: "ART" stays filled, "TAR" counts as
        // already found and is listed as an extra word.
        board = Board(1);
        Assert.Equal((0, 2), (board.CheckWord("ART"), board.CheckWord("TAR")));
        Assert.Equal(new[] { "TAR" }, board.GetExtraWords());
    }

    /// <summary>
    /// Only one saved grid is kept, tied to both a level number and a language. Loading German
    /// hides the English grid, and a German grid for the same level does not overwrite it.
    /// SetGrid(-1, null) clears the grid, and an unreadable file reads as no grid instead of
    /// throwing.
    /// </summary>
    [Fact]
    public void LevelGridIsKeptForOneLevelPerLanguage()
    {
        string folder = Game.Fresh();
        string[,] grid = { { "A", "" }, { "", "B" } };
        CurrentLevelData.SetGrid(3, grid);
        Assert.Null(CurrentLevelData.GetGrid(4));
        LocalizationManager.instance.LoadLocalizedText("de");
        Assert.Null(CurrentLevelData.GetGrid(3));
        CurrentLevelData.SetGrid(3, new string[,] { { "X" } });
        LocalizationManager.instance.LoadLocalizedText("en");
        Assert.Equal(grid, CurrentLevelData.GetGrid(3));
        CurrentLevelData.SetGrid(-1, null);
        Assert.Null(CurrentLevelData.GetGrid(3));
        File.WriteAllText(Path.Combine(folder, "CurrentLevel.gd"), "{levelNum:");
        Assert.Null(CurrentLevelData.GetGrid(3));
    }

    /// <summary>
    /// An unreadable PlayerData.gd falls back to level 1, 50 stars and 0 chef points. When both the
    /// file and PlayerPrefs hold values, each field takes the larger one: file 7/20/40 against
    /// prefs 9/10/55 gives 9/20/55.
    /// </summary>
    [Fact]
    public void PlayerDataFallsBackAndTakesLargerPrefs()
    {
        string folder = Game.Fresh();
        File.WriteAllText(Path.Combine(folder, "PlayerData.gd"), "{levelNumber:");
        PlayerData.Setup();
        Assert.Equal((1, 50, 0), (PlayerData.GetLevelNumber(), PlayerData.GetStars(), PlayerData.GetChefPoints()));
        File.WriteAllText(Path.Combine(folder, "PlayerData.gd"), "{\"levelNumber\":7,\"stars\":20,\"chefPoints\":40}");
        PlayerPrefs.SetInt("playerLevel", 9);
        PlayerPrefs.SetInt("playerStars", 10);
        PlayerPrefs.SetInt("playerChefPoints", 55);
        PlayerData.Setup();
        Assert.Equal((9, 20, 55), (PlayerData.GetLevelNumber(), PlayerData.GetStars(), PlayerData.GetChefPoints()));
    }

    /// <summary>
    /// The free gift depends on "lastPlayDate" in PlayerPrefs. A fresh start gets none, and a date
    /// from yesterday gives one gift and one loot box. Loading again the same day gives none, and a
    /// second Use leaves the count at 0.
    /// </summary>
    [Fact]
    public void FreeGiftComesOncePerDay()
    {
        Game.Fresh();
        LootBoxController.Load();
        Assert.False(LootBoxController.CheckFreeGift());
        PlayerPrefs.SetString("lastPlayDate", DateTime.Now.AddDays(-1).ToBinary().ToString());
        LootBoxController.Load();
        Assert.True(LootBoxController.CheckFreeGift());
        Assert.Equal(1, LootBoxController.GetNumberLootBoxes());
        LootBoxController.Load();
        Assert.False(LootBoxController.CheckFreeGift());
        LootBoxController.Use();
        LootBoxController.Use();
        Assert.Equal(0, LootBoxController.GetNumberLootBoxes());
    }

    /// <summary>
    /// The ids are random because the decoration list and its unlock file outlive the test folder.
    /// </summary>
    [Fact]
    public void DecorationsSortUnlockAndPersist()
    {
        string folder = Game.Fresh();
        Deco.Load();
        string[] ids = Enumerable.Range(0, 4).Select(i => "test" + Guid.NewGuid().ToString("N")).ToArray();
        Deco.AddDecoration(Deco.DecorationType.CAKE, ids[0], "locked", 10);
        Deco.AddDecoration(Deco.DecorationType.CAKE, ids[1], "unlocked", 0, true);
        Deco.AddDecoration(Deco.DecorationType.CAKE, ids[2], "bought", 10);
        Deco.UnlockItem(ids[2]);
        // Sorting puts bought items first, then free unlocked ones, then locked ones. The Where
        // keeps only this test's items.
        Assert.Equal(new[] { ids[2], ids[1], ids[0] }, Deco.GetDecorationsSorted(Deco.DecorationType.CAKE).Select(d => d.id).Where(ids.Contains));

        // A "=False" entry in the unlock file does not lock an item registered as unlocked by
        // default. The item bought earlier stays unlocked after Load.
        File.AppendAllLines(Path.Combine(folder, "decorationsUnlock.dat"), new[] { ids[3] + "=False" });
        Deco.Load();
        Deco.AddDecoration(Deco.DecorationType.CAKE, ids[2], "bought", 10);
        Deco.AddDecoration(Deco.DecorationType.CAKE, ids[3], "default", 0, true);
        Deco.AddDecoration(Deco.DecorationType.CAKE, ids[0], "locked", 10);
        Assert.Equal((true, true, false), (Registered(ids[2]).unlocked, Registered(ids[3]).unlocked, Registered(ids[0]).unlocked));
        string unlocks = Path.Combine(folder, "decorationsUnlock.dat");
        // Load must not throw while the unlock file is held open exclusively. A later unlock must
        // still write every unlocked item, including ids[2].
        using (File.Open(unlocks, FileMode.Open, FileAccess.Read, FileShare.None)) Deco.Load();
        Deco.UnlockItem(ids[0]);
        Assert.Contains(ids[2] + "=True", File.ReadAllText(unlocks));
        Deco.Load();

        // Registers the items GetFirstUnlock relies on when no earlier code has added them.
        if (Deco.GetDecorationItem("cc_strawberrycake") == null)
        {
            Deco.AddDecoration(Deco.DecorationType.CAKE, "cc_vanillacake", "Vanilla Cake", 0, true);
            Deco.AddDecoration(Deco.DecorationType.CAKE, "cc_strawberrycake", "Strawberry Cake", 50);
            Deco.AddDecoration(Deco.DecorationType.LETTER, "red", "Red", 0, true);
        }
        // The item list outlives the test's folder: lock the scripted first gift again.
        Deco.GetDecorationItem("cc_strawberrycake").unlocked = false;
        // The strawberry cake is the scripted first gift. Once it is unlocked, 30 further draws
        // must never return a default item.
        Assert.Equal("cc_strawberrycake", Deco.GetFirstUnlock().id);
        Deco.UnlockItem("cc_strawberrycake");
        string[] defaults = { "chocolateline", "red", "cc_vanillacake", "cc_redcloth" };
        for (int i = 0; i < 30; i++) Assert.DoesNotContain(Deco.GetFirstUnlock().id, defaults);
    }

    /// <summary>
    /// Takes the last match because reloading and re-adding can leave the same id in the list more
    /// than once.
    /// </summary>
    static Deco.DecorationItem Registered(string id) => Deco.GetDecorations(Deco.DecorationType.CAKE).Last(d => d.id == id);

    /// <summary>
    /// MoPubManager's static event fields and AdManager.instance are saved before the test and
    /// restored in finally. This keeps the temporary AdManager's subscriptions from leaking into
    /// other tests.
    /// </summary>
    [Fact]
    public void AdsKeepTheirTimingRules()
    {
        Game.Fresh();
        AdManager previous = AdManager.instance;
        FieldInfo[] events = typeof(MoPubManager).GetFields();
        object[] subscribed = events.Select(e => e.GetValue(null)).ToArray();
        AdManager.instance = null;
        AdManager ads = new GameObject("AdManager").AddComponent<AdManager>();
        try
        {
            EngineLoop.Step();
            // Level 13 skips the full-screen ad load and level 14 requests one. After ad removal,
            // loading is skipped and nothing is shown.
            CurrentLevelNumber = 13;
            Assert.Contains("Skipping FS ad load - before level 15", Err(ads.LoadFS));
            CurrentLevelNumber = 14;
            Assert.Contains("requestInterstitialAd", Err(ads.LoadFS));
            RemoveAds();
            Assert.Contains("Skipping fs ad load - bought ad removal IAP", Err(ads.LoadFS));
            Assert.False(ads.ConditionalShowAndLoadFS());

            // An ad 30 minutes ago leaves about 15 minutes on the rewarded-video timer, so the
            // timer is 45 minutes long. An ad 46 minutes ago means it is up.
            PlayerPrefs.SetString("lastAdTime", DateTime.Now.AddMinutes(-30).ToBinary().ToString());
            ads.Setup();
            Assert.False(ads.RVTimerUp());
            Assert.InRange(ads.GetRVTimeTillUp(), 14.9, 15.1);
            PlayerPrefs.SetString("lastAdTime", DateTime.Now.AddMinutes(-46).ToBinary().ToString());
            ads.Setup();
            Assert.True(ads.RVTimerUp());
        }
        finally
        {
            for (int i = 0; i < events.Length; i++) events[i].SetValue(null, subscribed[i]);
            UnityEngine.Object.Destroy(ads.gameObject);
            AdManager.instance = previous;
        }
    }

    /// <summary>
    /// Buying pays nothing until the store approves the product. Approving "SmallPack" adds 100
    /// stars and approving "RemoveAds" sets ad removal.
    /// </summary>
    [Fact]
    public void OnlyApprovedPurchasesPay()
    {
        Game.Fresh();
        Purchaser store = new GameObject("Purchaser").AddComponent<Purchaser>();
        EngineLoop.Step();
        int stars = GetStars();
        Assert.Contains("declined", Err(store.BuySmallPack));
        Assert.Equal(stars, GetStars());
        UnityPurchasing.ApproveForTest("SmallPack");
        Assert.Equal(stars + 100, GetStars());
        Assert.False(HasRemovedAds());
        UnityPurchasing.ApproveForTest("RemoveAds");
        Assert.True(HasRemovedAds());
    }
}
