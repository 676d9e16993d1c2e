/*
 * Keeps a static catalogue of cake, background, letter and line decorations, tracks which item of
 * each kind is selected, and saves both. Selections go to PlayerPrefs under four keys, while
 * unlock flags are kept in a dictionary written as id=value lines to a file under the persistent
 * data path. Load must run before the AddDecoration calls, because it replaces the unlock
 * dictionary and stored unlocks are only applied to items as they are added. Each Set* method,
 * UnlockItem and ClearNew saves at once, so prefs and file follow every change.
 */
using System.Collections.Generic;
using UnityEngine;

using System.IO;

public class DecorationsManager
{
    public enum DecorationType
    {
        CAKE,
        BACKGROUND,
        LETTER,
        LINE
    }

    /// <summary>
    /// One catalogue entry; the manager flips unlocked and isNew in place, and lineColor is set
    /// only when a colour is passed, as AddLineDecoration does.
    /// </summary>
    public class DecorationItem
    {
        public string id;
        public string name;
        public bool unlocked;
        public int price;
        public bool isNew;
        public Color lineColor;

        public DecorationType type;

        /// <summary>
        /// isNew always starts false; a null lineColor leaves the field at its default value.
        /// </summary>
        public DecorationItem(DecorationType type, string id, string name, int price, bool unlocked, Color? lineColor = null)
        {
            this.id = id;
            this.name = name;
            this.price = price;
            this.unlocked = unlocked;
            this.type = type;
            isNew = false;
            
            if (lineColor != null)
            {
                this.lineColor = (Color)lineColor;
            }
        }

        /// <summary>
        /// A LETTER set has no icon of its own, so its "A" sprite stands for the set;
        /// Resources.Load gives null when no asset exists at the built path.
        /// </summary>
        public Sprite GetIcon()
        {
            switch (type)
            {
                case DecorationType.BACKGROUND:
                    return Resources.Load<Sprite>("BackgroundIcons/" + id);
                case DecorationType.CAKE:
                    return Resources.Load<Sprite>("Cakes/" + id);
                case DecorationType.LETTER:
                    return Resources.Load<Sprite>("Letters/" + id + "/A");
                case DecorationType.LINE:
                    return Resources.Load<Sprite>("LineIcons/" + id);
            }
            return null;
        }
    }
    /// <summary>
    /// These ids are the initial selections and the fallbacks Load uses when a prefs key is absent.
    /// </summary>
    private const string DEFAULTCAKE = "cc_chocolatecake";
    private const string DEFAULTBACKGROUND = "cc_redcloth";
    private const string DEFAULTLETTERS = "vanilla";
    private const string DEFAULTLINE = "chocolateline";

    private static string selectedCake = DEFAULTCAKE;
    private static string selectedLetters = DEFAULTLETTERS;
    private static string selectedBackground = DEFAULTBACKGROUND;
    private static string selectedLine = DEFAULTLINE;

    /// <summary>
    /// Registration order decides order within each group of GetDecorationsSorted and the probe
    /// order of GetRandomDecoration.
    /// </summary>
    private static List<DecorationItem> decorations = new List<DecorationItem>();

    //default items that are never picked as random rewards
    private static List<string> defaultItemIds = new List<string> { DEFAULTLINE, "red", "cc_vanillacake", DEFAULTBACKGROUND };
    /// <summary>
    /// May hold ids with no registered item; they are kept and written back on Save.
    /// </summary>
    private static Dictionary<string, bool> decorationsUnlockDict = new Dictionary<string, bool>();
    // Set when the unlock file exists but cannot be read, so Save leaves its unlocks in place.
    private static bool unlockFileUnreadable = false;

    public static void SetCake(string id)
    {
        selectedCake = id;
        DecorationsManager.Save();
    }

    /// <summary>
    /// Starts at a random index (the int Random.Range excludes the upper bound) and steps forward,
    /// wrapping with modulo, past ids in defaultItemIds. Example: 5 items with a default at index
    /// 4, start 4 moves to 5 % 5 = 0. Needs at least one registered item outside that list; lock
    /// state is not checked, so the pick may already be unlocked.
    /// </summary>
    public static DecorationItem GetRandomDecoration()
    {
        int index = Random.Range(0, decorations.Count);
        DecorationItem item = decorations[index];
        while(defaultItemIds.Contains(item.id)) {
            index += 1;
            item = decorations[index % decorations.Count];
        }
        return item;
    }

    /// <summary>
    /// Offers this fixed cake while it is registered and still locked, otherwise a random pick.
    /// </summary>
    public static DecorationItem GetFirstUnlock() {
        DecorationItem firstUnlockedItem = DecorationsManager.Find(id: "cc_strawberrycake");
        if (firstUnlockedItem != null && !firstUnlockedItem.unlocked) {
            return firstUnlockedItem;
        }
        return GetRandomDecoration();
    }

      /// <summary>
      /// Same rule as GetFirstUnlock with a fixed cloth id.
      /// </summary>
      public static DecorationItem GetSecondUnlock() {
        DecorationItem secondUnlockedItem = DecorationsManager.Find(id: "cc_greencloth");
        if (secondUnlockedItem != null && !secondUnlockedItem.unlocked) {
            return secondUnlockedItem;
        }
        return GetRandomDecoration();
    }

    public static void SetLetters(string id)
    {
        selectedLetters = id;
        DecorationsManager.Save();
    }
    public static void SetLine(string id)
    {
        selectedLine = id;
        DecorationsManager.Save();
    }
    public static void SetBackground(string id)
    {
        selectedBackground = id;
        DecorationsManager.Save();
    }

    public static string GetCurrentBackgroundId()
    {
        return selectedBackground;
    }

    public static string GetCurrentCakeId()
    {
        return selectedCake;
    }

    public static string GetCurrentLettersId()
    {
        return selectedLetters;
    }

    public static string GetCurrentLineId()
    {
        return selectedLine;
    }

    public static Sprite GetCurrentCake()
    {
        return Resources.Load<Sprite>("Cakes/" + selectedCake);
    }

    public static Sprite GetCurrentBackground()
    {
        Debug.Log("Backgrounds/" + selectedBackground);
        return Resources.Load<Sprite>("Backgrounds/" + selectedBackground);
    }

    /// <summary>
    /// Uppercases the input, then maps Cyrillic capitals that look like Latin ones to the Latin
    /// sprite name, e.g. Cyrillic "С" loads the "C" sprite; entries mapping to themselves leave the
    /// letter unchanged. Lowercase input reaches the same sprite as its capital.
    /// </summary>
    public static Sprite GetCurrentLetter(string letter)
    {
        var RusToEn = new Dictionary<string, string>
        {
            {"О", "O"}, {"А", "A"}, {"Е", "E"}, {"Н", "H"}, {"Р", "P"},
            {"С", "C"}, {"Т", "T"}, {"В", "B"}, {"М", "M"}, {"Х", "X"},
            {"И", "И"}, {"Й", "Й"}, {"Ñ", "Ñ"}, {"Ü", "Ü"}, {"Ö", "Ö"},
            {"Ä", "Ä"}, {"Ё", "Ë"},
        };

        if (RusToEn.ContainsKey(letter.ToUpper())) {
            letter = RusToEn[letter.ToUpper()];
        }

        return Resources.Load<Sprite>("Letters/" + selectedLetters + "/" + letter.ToUpper());
    }

    /// <summary>
    /// Returns the first item with the id, or null; a later duplicate id is never found.
    /// </summary>
    private static DecorationItem Find(string id) {
        foreach (DecorationItem item in decorations) {
            if (item.id == id) {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// selectedLine must name a registered item, since Find returns null otherwise.
    /// </summary>
    public static Color GetCurrentLine()
    {
        return Find(id: selectedLine).lineColor;
    }

    /// <summary>
    /// Merges with the unlock dictionary both ways: an item added as unlocked records true, and a
    /// locked one becomes unlocked if a true entry is stored. A stored false never relocks an item.
    /// </summary>
    public static void AddDecoration(DecorationType type, string id, string name, int price, bool unlocked = false)
    {
        DecorationItem item = new DecorationItem(type, id, name, price, unlocked);
        
        //update unlock dictionary
        if (item.unlocked) {
            decorationsUnlockDict[item.id] = true;
        } else {
            if (decorationsUnlockDict.ContainsKey(item.id) && decorationsUnlockDict[item.id]) {
                item.unlocked = true;
            }
        }

        decorations.Add(item);
    }

    /// <summary>
    /// Same merge as AddDecoration, with the colour passed on to the item.
    /// </summary>
    public static void AddLineDecoration(DecorationType type, string id, string name, int price, Color lineColor, bool unlocked = false)
    {
        DecorationItem item = new DecorationItem(type, id, name, price, unlocked, lineColor);
        
        //update unlock dictionary
        if (item.unlocked) {
            decorationsUnlockDict[item.id] = true;
        } else {
            if (decorationsUnlockDict.ContainsKey(item.id) && decorationsUnlockDict[item.id]) {
                item.unlocked = true;
            }
        }

        decorations.Add(item);
    }

    public static List<DecorationItem> GetDecorations(DecorationType type)
    {
        var decos = new List<DecorationItem>();

        foreach (var deco in decorations)
        {
            if (deco.type == type)
            {
                decos.Add(deco);
            }
        }

        return decos;
    }

    /// <summary>
    /// Three passes in registration order: new items, then unlocked items that are not new, then
    /// locked ones. Example: [A locked, B unlocked, C unlocked and new] gives [C, B, A].
    /// </summary>
    public static List<DecorationItem> GetDecorationsSorted(DecorationType type)
    {
        var decos = new List<DecorationItem>();

        foreach (var deco in decorations)
        {
            if (deco.type == type && deco.isNew)
            {
                decos.Add(deco);
            }
            
        }
        foreach (var deco in decorations)
        {
            if (deco.type == type && deco.unlocked && !deco.isNew)
            {
                decos.Add(deco);
            }
            
        }
        foreach (var deco in decorations)
        {
            if (deco.type == type && !deco.unlocked)
            {
                decos.Add(deco);
            }
        }

        return decos;
    }

    public static DecorationItem GetDecorationItem(string id)
    {
        return _getItemHelper(id);
    }

    /// <summary>
    /// Marking the item new makes it sort first and lets HasNew report it.
    /// </summary>
    public static void UnlockItem(string id)
    {
        DecorationItem item = GetDecorationItem(id);
        if (item != null) {
            item.isNew = true;
            item.unlocked = true;
        }

        // An id with no registered item is still recorded and will unlock it if it is added later.
        decorationsUnlockDict[id] = true;

        DecorationsManager.Save();
    }

    public static void ClearNew()
    {
        foreach (var deco in decorations)
        {
            deco.isNew = false;
        }

        DecorationsManager.Save();
    }

    public static bool HasNew()
    {
        foreach (var deco in decorations)
        {
            if (deco.isNew)
            {
                return true;
            }
        }

        return false;
    }

    public static DecorationItem GetDecoration(string id)
    {
        return _getItemHelper(id);
    }

    private static DecorationItem _getItemHelper(string id) {
        int itemIndex = -1;
        for(int i = 0;i < decorations.Count;i++) {
            if (decorations[i].id == id)
            {
                itemIndex = i;
                break;
            }
        }
        if (itemIndex != -1)
        {
            return decorations[itemIndex];
        }
        return null;
    }

    public static void Save()
    {
        PlayerPrefs.SetString("selectedCake", selectedCake);
        PlayerPrefs.SetString("selectedLetters", selectedLetters);
        PlayerPrefs.SetString("selectedBackground", selectedBackground);
        PlayerPrefs.SetString("selectedLine", selectedLine);
        PlayerPrefs.Save();

        // The whole dictionary is rewritten on every Save, including any unknown ids loaded from
        // the file, unless that file could not be read.
        if (!unlockFileUnreadable) {
            saveDecorationsHelper("/decorationsUnlock.dat");
        }
    }

    /// <summary>
    /// The unreadable flag is reset before reading so that a successful read lets Save write the
    /// file again.
    /// </summary>
    public static void Load()
    {
        selectedCake = PlayerPrefs.GetString("selectedCake", DEFAULTCAKE);
        selectedLetters = PlayerPrefs.GetString("selectedLetters", DEFAULTLETTERS);
        selectedBackground = PlayerPrefs.GetString("selectedBackground", DEFAULTBACKGROUND);
        selectedLine = PlayerPrefs.GetString("selectedLine", DEFAULTLINE);

        unlockFileUnreadable = false;
        decorationsUnlockDict = loadDecorationsHelper("/decorationsUnlock.dat");
    }

    /// <summary>
    /// Parses id=value lines, splitting at the last '=' so an id may contain '='. Lines without
    /// '=', with an empty id, or with a value bool.TryParse rejects are skipped; a later line for
    /// an id overwrites an earlier one. A missing file gives an empty dictionary; a read failure
    /// does too but sets unlockFileUnreadable.
    /// </summary>
    private static Dictionary<string, bool> loadDecorationsHelper(string path) {
        if (File.Exists(Application.persistentDataPath + path))
        {
            try {
                Dictionary<string, bool> dict = new Dictionary<string, bool>();
                foreach (string line in File.ReadAllLines(Application.persistentDataPath + path)) {
                    int separator = line.LastIndexOf('=');
                    bool value;
                    if (separator > 0 && bool.TryParse(line.Substring(separator + 1), out value)) {
                        dict[line.Substring(0, separator)] = value;
                    }
                }
                return dict;
            } catch {
                unlockFileUnreadable = true;
                return new Dictionary<string, bool>();
            }
        } else {
            return new Dictionary<string, bool>();
        }
    }

    /// <summary>
    /// bool.ToString writes True or False, which bool.TryParse accepts on load; File.WriteAllLines
    /// replaces the whole file.
    /// </summary>
    private static void saveDecorationsHelper(string path) {
        List<string> lines = new List<string>();
        foreach (KeyValuePair<string, bool> entry in decorationsUnlockDict) {
            lines.Add(entry.Key + "=" + entry.Value);
        }
        File.WriteAllLines(Application.persistentDataPath + path, lines.ToArray());
    }
}
