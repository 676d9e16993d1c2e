/*
 * Keeps all of the player's progress in one binary-serialized object that is created on first use.
 * It holds the furthest level, the level being played, chef points and titles, gems, the session
 * count, the ad flag, per-level extra words and the in-progress grid. The static Instance getter
 * creates the object and calls Load right away, which either replaces it with the contents of
 * GameData.gd under Application.persistentDataPath or seeds starting values. Almost every mutator
 * calls the static Save straight after changing state, so the file mirrors the last change. Level
 * and pack numbers are 1-based and are mapped onto the fixed packs table by summing each pack's
 * numberOfLevels in order.
 */
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using System.IO;
using System.Linq;

[System.Serializable]
public class GameDataManager
{

    /// <summary>
    /// One rung of the title ladder: the title applies once ChefPoints reaches unlockScore, and
    /// chefLevelIdx relies on these entries being sorted by unlockScore.
    /// </summary>
    [System.Serializable]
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
    /// Static description of a run of consecutive levels; numberOfLevels drives all level-to-pack
    /// arithmetic, while IsPackUnlocked and IsPackCompleted derive their answers from LevelNumber
    /// rather than from the unlocked and completed fields.
    /// </summary>
    [System.Serializable]
    public class Pack
    {
        public string name;
        public int numberOfLevels;
        public bool unlocked;
        public bool completed;
        public int numberLetters;
        public Pack(string name, int numberOfLevels, int numberLetters, bool unlocked = false, bool completed = false)
        {
            this.name = name;
            this.numberOfLevels = numberOfLevels;
            this.unlocked = unlocked;
            this.completed = completed;
            this.numberLetters = numberLetters;
        }
    }

    /// <summary>
    /// Tells the caller of SolveLevel where to go next; SolveLevel itself only returns ENDPACK,
    /// ENDGAME or NEXTLEVEL.
    /// </summary>
    public enum SolveResults
    {
        ENDPACK,
        ENDGAME,
        NEXTLEVEL,
        ALREADYSOLVED
    }

    /// <summary>
    /// _instance is assigned before Load runs, so the Instance calls inside Load see this fresh
    /// object instead of re-entering creation; Load may then swap in the deserialized object
    /// through the private setter.
    /// </summary>
    public static GameDataManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameDataManager();
                GameDataManager.Load();
            }
            return _instance;
        }
        private set { _instance = value;  }
    }
    /// <summary>
    /// Same creation as the Instance getter, for loading the save at a chosen moment; it does
    /// nothing once the object exists.
    /// </summary>
    public static void Setup()
    {
        if (_instance == null)
        {
            _instance = new GameDataManager();
            GameDataManager.Load();
        }
        
    }

    private static GameDataManager _instance;

    /// <summary>
    /// CurrentLevelNumber is the level being played and can lag behind LevelNumber when an earlier
    /// level is replayed; Load resets it to LevelNumber.
    /// </summary>
    public int CurrentLevelNumber;
    public int CurrentPackNumber;
    public int _numberSessions;

    private bool _removedAds;
    public bool HasMadePurchase;



    public int Gems { get; private set; }

    /// <summary>
    /// chefLevelIdx always lies inside the table, and the range checks clamp to the first or last
    /// title in any other case.
    /// </summary>
    public string ChefLevelName
    {
        get
        {
            int idx = chefLevelIdx;
            if (idx >= chefLevels.Length)
            {
                return chefLevels[chefLevels.Length - 1].title;
            }
            if (idx < 0)
            {
                return chefLevels[0].title;
            }
            return chefLevels[idx].title; }
    }

    /// <summary>
    /// Threshold of the title already held, not the next one: with 30 points the index is 2, so
    /// this returns 29.
    /// </summary>
    public int ChefLevelUnlock
    {
        get
        {
            if (chefLevelIdx < chefLevels.Length)
            {
                return chefLevels[chefLevelIdx].unlockScore;
            }
            return -1;
        }
    }

    public int ChefPoints
    {
        get;
        private set;
    }

    /// <summary>
    /// Points needed for the next title, or -1 once the last rung at 10000 has been reached.
    /// </summary>
    public int NextChefLevelUnlock
    {
        get
        {
            if (chefLevelIdx + 1 < chefLevels.Length)
            {
                return chefLevels[chefLevelIdx + 1].unlockScore;
            }
            return -1;
        }
    }

    /// <summary>
    /// Furthest unsolved level; only SolveLevel advances it, and only when that exact level is
    /// solved. Load sets it to 1 for a new or unreadable save.
    /// </summary>
    public int LevelNumber { get; private set; }

    private int _lastLevel;
    /// <summary>
    /// Last level of the final pack: 485 with the packs table as listed (5 + 10 + 10 + 23 × 20).
    /// </summary>
    public int LastLevel { get
        {
            int[] lvls = Instance.GetLevelNumbersForPack(GameDataManager.packs.Length);
            return lvls[lvls.Length - 1];
        }  }


    public void AddSession()
    {
        _numberSessions++;
        GameDataManager.Save();
    }
    public int NumberSessions
    {
        get
        {
            return _numberSessions;
        }
    }
    public bool RemovedAds
    {
        get
        {
            return _removedAds;
        }
        set
        {
            _removedAds = value;
            GameDataManager.Save();
        }
    }

    /// <summary>
    /// Replaces rather than merges the stored list and writes the file. The list object is kept as
    /// passed, so later changes the caller makes to it reach memory at once but reach disk only on
    /// the next Save.
    /// </summary>
    public void SaveExtraWords(int level, List<string> words)
    {
        if (extraWords.ContainsKey(level))
        {
            extraWords[level] = words;
        }
        else
        {
            extraWords.Add(level, words);
        }
        GameDataManager.Save();
    }

    private Dictionary<int, List<string>> extraWords = new Dictionary<int, List<string>>();
    /// <summary>
    /// Unknown levels get a new empty list that is not stored, so adding to it has no lasting
    /// effect unless it is passed back through SaveExtraWords.
    /// </summary>
    public List<string> GetExtraWords(int level)
    {
        if (extraWords.ContainsKey(level))
        {
            return extraWords[level];
        }
        return new List<string>();
    }

    /// <summary>
    /// Walks the ascending chefLevels table and keeps the last index whose unlockScore does not
    /// exceed ChefPoints, stopping at the first higher one. Example: 30 points passes 0, 10 and 29,
    /// stops at 71, and gives index 2 (Beginner Baker). The result always lies between 0 and the
    /// last index.
    /// </summary>
    private int chefLevelIdx
    {
        get
        {
            int idx = 0;
            for (int i = 0; i < chefLevels.Length; i++)
            {
                if (chefLevels[i].unlockScore > this.ChefPoints)
                {
                    break;
                }
                idx = i;
            }
            return idx;
        }
    }

    /// <summary>
    /// Per-level count written by SetNumberExtraWords and saved with the rest of the object.
    /// </summary>
    private Dictionary<int, int> numberExtraWords = new Dictionary<int, int>();

    /// <summary>
    /// Level that currentGrid belongs to; -1 matches no level, so GetGrid returns null until
    /// SetGrid stores a grid.
    /// </summary>
    private int gridNumber = -1;

    public void SetNumberExtraWords(int levelNum, int number)
    {
        if (numberExtraWords.ContainsKey(levelNum))
        {
            numberExtraWords[levelNum] = number;
        }
        else
        {
            numberExtraWords.Add(levelNum, number);
        }
        Save();
    }

    /// <summary>
    /// Must stay in ascending unlockScore order because chefLevelIdx stops at the first entry above
    /// ChefPoints. Being static, it is not written to the save and always comes from this table.
    /// </summary>
    private static Chef[] chefLevels =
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

    /// <summary>
    /// Static, so it is not written to the save. The order and numberOfLevels values decide which
    /// level numbers each pack owns, so changing one renumbers every later level.
    /// </summary>
    private static Pack[] packs =
    {
        new Pack("Chocolate Cake", 5, 3, true, false ),
        new Pack("Pound Cake", 10, 4,false, false ),
        new Pack("Ice Cream Cake", 10, 4,false, false ),
        new Pack("Coffee Cake", 20, 5,false, false ),
        new Pack("Red Velvet", 20, 5,false, false ),
        new Pack("Cheesecake", 20, 5,false, false ),
        new Pack("Angel Cake", 20, 5,false, false ),
        new Pack("Banana Cake", 20, 5,false, false ),
        new Pack("Upside-down Cake", 20, 6,false, false ),
        new Pack("Bundt Cake", 20, 6,false, false ),
        new Pack("Birthday Cake", 20, 6,false, false ),
        new Pack("Carrot Cake", 20, 6,false, false ),
        new Pack("Apple Cake", 20, 6,false, false ),
        new Pack("Sponge Cake", 20, 6,false, false ),
        new Pack("Cookie Cake", 20, 6,false, false ),
        new Pack("King Cake", 20, 7,false, false ),
        new Pack("Princess Cake", 20, 7,false, false ),
        new Pack("Wedding Cake", 20, 7,false, false ),
        new Pack("Rum Cake", 20, 7,false, false ),
        new Pack("Coconut Cake", 20, 7,false, false ),
        new Pack("Butter Cake", 20, 7,false, false ),
        new Pack("Strawberry Cake", 20, 7,false, false ),
        new Pack("Fruitcake", 20, 7,false, false ),
        new Pack("Boston Cream Pie", 20, 7,false, false ),
        new Pack("Marble Cake", 20, 7, false, false ),
        new Pack("Tiramisu", 20, 7,false, false )
    };

    /// <summary>
    /// packNum is 1-based; 0 or a value above the pack count indexes outside the array.
    /// </summary>
    public Pack GetPack(int packNum)
    {
        return packs[packNum - 1];
    }

    /// <summary>
    /// True once LevelNumber has reached the pack's last level: pack 1 (levels 1 to 5) reports
    /// completed when LevelNumber is 5 or more.
    /// </summary>
    public bool IsPackCompleted(int packNum)
    {
        int[] lvls = GetLevelNumbersForPack(packNum);
        return lvls[lvls.Length - 1] <= this.LevelNumber;
    }

    /// <summary>
    /// True once LevelNumber has reached the pack's first level, so pack 2 unlocks at level 6.
    /// </summary>
    public bool IsPackUnlocked(int packNum)
    {
        int[] lvls = GetLevelNumbersForPack(packNum);
        return lvls[0] <= this.LevelNumber;
    }

    /// <summary>
    /// Sums the numberOfLevels of all earlier packs to get the offset, then lists the pack's own
    /// levels. Example: pack 3 skips 5 + 10 = 15 levels and returns 16 through 25.
    /// </summary>
    public int[] GetLevelNumbersForPack(int packNum)
    {
        packNum--; //this uses 0 based indexing, so decrement
        int start = 0;
        Pack pack = packs[0];
        for (int i =0; i < packs.Length; i++)
        {
            if (i < packNum)
            {
                start += packs[i].numberOfLevels;
            }
            if (i == packNum)
            {
                pack = packs[i];
                break;
            }
        }

        int[] retVal = new int[pack.numberOfLevels];
        for (int i = 0; i < pack.numberOfLevels; i++)
        {
            retVal[i] = i + start + 1;
        }
        return retVal;
    }

    public Pack GetCurrentPack()
    {
        return packs[CurrentPackNumber - 1];
    }

    /// <summary>
    /// Returns the shared static array itself, so any change made through it affects every
    /// level-number calculation.
    /// </summary>
    public Pack[] Packs
    {
        get
        {
            return packs;
        }
    }

    /// <summary>
    /// Persists at once and returns the new total.
    /// </summary>
    public int AddChefPoints(int amount)
    {
        this.ChefPoints += amount;
        Save();
        return this.ChefPoints;
    }

    public int AddGems(int amount)
    {
        this.Gems += amount;
        Save();
        return this.Gems;
    }

    /// <summary>
    /// Clamps at zero instead of going negative (30 gems minus 50 leaves 0), so callers must
    /// compare against Gems before charging.
    /// </summary>
    public int UseGems(int amount)
    {
        this.Gems -= amount;
        this.Gems = Mathf.Max(0, this.Gems);
        Save();
        return this.Gems;
    }

    /// <summary>
    /// Returns the cached grid only for the level it was stored for; any other level gets null.
    /// </summary>
    public string[,] GetGrid(int levelNum)
    {
        if (this.gridNumber == levelNum)
        {
            return currentGrid;
        }
        return null;
    }

    /// <summary>
    /// Ignored for any level other than LevelNumber, so only the in-progress grid of the furthest
    /// level is kept. Passing null clears it, as SolveLevel does.
    /// </summary>
    public void SetGrid(string[,] grid, int levelNum)
    {
        if (levelNum == this.LevelNumber)
        {
            this.gridNumber = levelNum;
            this.currentGrid = grid;
            GameDataManager.Save();
        }
    }

    private string[,] currentGrid;

    /// <summary>
    /// start is the first level of pack i, and the method returns the first pack whose range
    /// contains levelNum. Example: level 16 fails 16 &lt; 6 and 16 &lt; 16, then passes 16 &lt; 26,
    /// giving pack 3. Numbers past the last level map to the last pack.
    /// </summary>
    public int GetPackForLevel(int levelNum)
    {
        int start = 1;
        for (int i = 0; i < packs.Length; i++)
        {
            if (levelNum < start + packs[i].numberOfLevels)
            {
                return i + 1;
            }
            start += packs[i].numberOfLevels;
        }
        return packs.Length;
    }

    public SolveResults SolveLevel(int levelNum, int points)
    {
        SolveResults results = SolveResults.NEXTLEVEL;
        int levelPack = GetPackForLevel(levelNum);

        // Points and the cached grid are handled only when the furthest level is solved, so
        // replaying an earlier level earns nothing.
        if (levelNum == this.LevelNumber)
        {
            this.SetGrid(null, levelNum);
            this.ChefPoints += points;
        }
        // The end of a pack is found by the next level mapping to another pack: level 5 is in pack
        // 1 and level 6 in pack 2, so solving level 5 gives ENDPACK.
        if (levelNum == LastLevel)
        {
            results = SolveResults.ENDGAME;
        }
        else if (GetPackForLevel(levelNum + 1) != levelPack)
        {
            //at the end of a pack, which is not the end of the game
            results = SolveResults.ENDPACK;
        }

        // On ENDGAME neither counter moves, so play stays on the last level. Otherwise the played
        // level always moves on, and the furthest level moves only if it was the one solved.
        if (results != SolveResults.ENDGAME)
        {
            if (levelNum == this.LevelNumber)
            {
                this.LevelNumber++;
            }
            this.CurrentLevelNumber++;
        }

        GameDataManager.Save();
        return results;
    }


    /// <summary>
    /// Overwrites the whole file with the current Instance on each call. Only instance fields are
    /// written, so static tables such as packs and chefLevels come from code on every run.
    /// </summary>
    public static void Save()
    {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(Application.persistentDataPath + "/GameData.gd");
        bf.Serialize(file, Instance);
        file.Close();
    }

    public static void Load()
    {
        // An absent save file and one that fails to deserialize both end with the same starting
        // values.
        if (File.Exists(Application.persistentDataPath + "/GameData.gd"))
        {
            try
            {
                BinaryFormatter bf = new BinaryFormatter();
                using FileStream file = File.Open(Application.persistentDataPath + "/GameData.gd", FileMode.Open);
                // The private setter replaces the object the Instance getter created, so every
                // field comes from the file.
                Instance = (GameDataManager)bf.Deserialize(file);
                file.Close();
            }
            catch
            {
                // The catch takes any read or format error and keeps the fresh object, seeded with
                // new-player values: level 1, no points, 50 gems and no sessions.
                Instance.LevelNumber = 1;
                Instance.ChefPoints = 0;
                Instance.Gems = 50;
                Instance._numberSessions = 0;
            }
        }
        else
        {
            Instance.LevelNumber = 1;
            Instance.ChefPoints = 0;
            Instance.Gems = 50;
            Instance._numberSessions = 0;
        }
        // After loading, play always starts at the furthest level.
        Instance.CurrentLevelNumber = Instance.LevelNumber;
        // BinaryFormatter does not run field initializers, so dictionaries absent from the stream
        // come back null and are recreated here.
        if (Instance.extraWords == null)
        {
            Instance.extraWords = new Dictionary<int, List<string>>();
        }
        if (Instance.numberExtraWords == null)
        {
            Instance.numberExtraWords = new Dictionary<int, int>();
        }
    }

    void Start()
    {

    }

    void Update()
    {

    }
}
