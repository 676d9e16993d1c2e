/*
 * Runs the built player with a script of semicolon-separated commands (press, swipe, show, wait,
 * buttons) and checks the text it prints: scenes entered, labels, sounds, analytics, ads and store
 * lines. Run.NewFolder gives an empty data folder, and Saved fills one with save files first. A
 * test can start from a chosen state or reuse one folder across two runs to check what persists.
 * Count and Ordered search the output for literal substrings, and many expected strings include
 * newlines to pin which labels are printed next to each other.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The game played through the built player, as a user would.</summary>
public class PlayerTests
{
    /// <summary>
    /// Shared script prefix; the tests that use it go on in level 1's play scene, as their board
    /// and PlayController output shows.
    /// </summary>
    const string Level1 = "press SelectEnglish;press Play;press SelectPack;press SelectLevel;";

    /// <summary>A data folder holding the given save files (name, content).</summary>
    static string Saved(params string[] files)
    {
        // Arguments come in name, content pairs: Saved("a.json", "{}", "b.gd", "x") writes two
        // files, and an odd count makes files[i + 1] throw.
        string folder = Run.NewFolder();
        for (int i = 0; i < files.Length; i += 2)
        {
            File.WriteAllText(Path.Combine(folder, files[i]), files[i + 1]);
        }
        return folder;
    }

    /// <summary>
    /// Escaping makes the brackets, dots and equals signs in parts like "[analytics] Win level=1"
    /// count literally; Regex.Matches counts matches that don't overlap.
    /// </summary>
    static int Count(string text, string part) => Regex.Matches(text, Regex.Escape(part)).Count;

    /// <summary>Asserts the parts appear in this order.</summary>
    static void Ordered(string text, params string[] parts)
    {
        // Each search starts where the previous match ended, so the parts must appear without
        // overlapping and a part listed twice must occur twice: Ordered("a b a", "a", "a") passes,
        // Ordered("a b", "a", "a") fails.
        int at = 0;
        foreach (string part in parts)
        {
            at = text.IndexOf(part, at, StringComparison.Ordinal);
            Assert.True(at >= 0, "missing in order: " + part);
            at += part.Length;
        }
    }

    [Fact]
    public void FirstStartAsksLanguageThenBackShows()
    {
        string folder = Run.NewFolder();
        // The empty folder holds no language choice, so this run opens on the language scene.
        string first = Run.Player("buttons;press SelectGerman;press Play;show", folder);
        Ordered(first, "scene: LanguageSelection", "LanguageMenuController.SelectGerman", "scene: MainMenu", "scene: PackSelect");
        // The first start's language screen lists no Back button; the second run, reached from
        // settings, has one.
        Assert.DoesNotContain("LanguageMenuController.Back", first);
        Assert.Contains("nameText: Schokoladenkuchen", first);
        Assert.Equal(26, Count(first, "numberLettersText: "));

        // The same folder now holds the language, so this run starts at Loading and goes straight
        // on to MainMenu.
        string again = Run.Player("press SettingsController.ChangeLanguage;buttons;press LanguageMenuController.Back", folder);
        Ordered(again, "scene: Loading\nscene: MainMenu\nscene: LanguageSelection", "LanguageMenuController.Back", "scene: MainMenu");
    }

    [Fact]
    public void MainMenuDailyGiftOnceAndPlay()
    {
        // lastPlayDate is yesterday's DateTime.ToBinary value, so this start counts as a new day
        // and one gift is given.
        string folder = Saved("PlayerPrefs.json", "{\"lang\":\"en\",\"lastPlayDate\":\"" + DateTime.Now.AddDays(-1).ToBinary() + "\"}");
        string first = Run.Player("show;press Play", folder);
        Assert.Contains("titleText: Daily Gift", first);
        Assert.Contains("numGiftsText: 1", first);
        Assert.Contains("scene: PackSelect", first);

        // Same folder, same day: no gift dialog, but the gift count from the first run was saved.
        string again = Run.Player("show", folder);
        Assert.DoesNotContain("Daily Gift", again);
        Assert.Contains("numGiftsText: 1", again);
    }

    [Fact]
    public void Settings()
    {
        string output = Run.Player("press SelectEnglish;press SettingsController.Show;show;press SettingsController.Mute;show;"
            + "press PrivacyPolicy;press Support;press SettingsController.Mute;show;press SettingsController.RestorePurchases;press ChangeLanguage");
        Assert.Contains("languageText: English", output);
        Ordered(output, "muteText: Sound Off", "muteText: Sound On", "muteText: Sound Off", "scene: LanguageSelection");
        Assert.Contains("OpenURL: http://www.publisher.example", output);
        Assert.Contains("OpenURL: http://www.studio.example", output);
        Assert.Contains("RestorePurchases FAIL. Not supported on this platform", output);
        // Show and the first Mute click; the links and the unmuting Mute are silent; RestorePurchases clicks again.
        Assert.Equal(3, Count(output, "sound: clickSound"));
    }

    [Fact]
    public void PackSelect()
    {
        string output = Run.Player("press SelectEnglish;press Play;show;press SelectPack 2;press PackSelectController.Back");
        Assert.Equal(30, Count(output, "numberLettersText: "));
        Assert.Contains("nameText: Chocolate Cake\nPackSelectController/scrollContent/PackButton(Clone)/numberLettersText: 3 letters", output);
        // Exactly one pack button is marked as the current pack.
        Assert.Equal(1, Count(output, "buttonImg: [currentPackImg]"));
        Assert.DoesNotContain("scene: LevelSelect", output);
        Ordered(output, "scene: PackSelect", "scene: MainMenu");
    }

    [Fact]
    public void LevelSelect()
    {
        // playerLevel 3 and both of level 1's extra words saved: level 1 shows Completed 2/2 with
        // the blue star, level 2 shows 0/2, and level 3 is the current one.
        string folder = Saved("PlayerPrefs.json", "{\"lang\":\"en\",\"playerLevel\":3}", "ExtraWordsLevel1.gd", "{\"foundWords\":[\"TAR\",\"AT\"]}");
        string output = Run.Player("press Play;press SelectPack;show;press SelectLevel 4;press LevelSelectController.Back;"
            + "press SelectPack;press SelectLevel 3;show", folder);
        Assert.Contains("nameText: Level 1\nLevelSelectController/scrollContent/LevelButton(Clone)/completedText: Completed (2/2 extras)\n"
            + "LevelSelectController/scrollContent/LevelButton(Clone)/star: [blueStar]", output);
        Assert.Contains("completedText: Completed (0/2 extras)", output);
        Assert.Contains("nameText: Level 3\nLevelSelectController/scrollContent/LevelButton(Clone)/completedText: Not completed\n"
            + "LevelSelectController/scrollContent/LevelButton(Clone)/buttonImg: [currentLevelImg]", output);
        Assert.Equal(1, Count(output, "buttonImg: [currentLevelImg]"));
        Ordered(output, "scene: LevelSelect", "scene: PackSelect", "scene: LevelSelect", "scene: PlayScene", "titleText: Level 3");
    }

    [Fact]
    public void PlayLevel()
    {
        string folder = Run.NewFolder();
        // TRA is refused, the first ART fills the middle row, the second ART is a duplicate, the
        // first TAR is an extra word and the second a duplicate. That gives one invalid sound, two
        // valid and two duplicate.
        string first = Run.Player(Level1 + "show;swipe TRA;swipe ART;show;swipe ART;swipe TAR;show;swipe TAR;show;press ShowExtraWords;show", folder);
        Ordered(first, "board: _..\nboard: ___\nboard: _..", "board: _..\nboard: ART\nboard: _..",
            "extraWordsCountText: 1/2", "infoPopup: Extra word found!", "infoPopup: Extra word already found", "extraWord(Clone): TAR");
        Assert.Equal(1, Count(first, "sound: InvalidWord"));
        Assert.Equal(2, Count(first, "sound: ValidWord"));
        Assert.Equal(2, Count(first, "sound: DuplicateWord"));

        // Second run in the same folder: the found word and the extra word were saved, so this run
        // wins level 1 once, and the repeated RAT gives the only duplicate sound.
        string again = Run.Player("press Play;press SelectPack;press SelectLevel;show;swipe RAT;swipe RAT;wait 2;press EndLevelController.Next;wait 1;show", folder);
        Ordered(again, "extraWordsCountText: 1/2", "board: _..\nboard: ART\nboard: _..", "scene: PlayScene", "titleText: Level 2");
        Assert.Equal(1, Count(again, "[analytics] Win level=1"));
        Assert.Equal(1, Count(again, "sound: DuplicateWord"));
    }

    [Fact]
    public void HintShuffleAndShopWhenShort()
    {
        // With stars at 15, gemText reads 5 after the first hint, which reveals the A. The second
        // hint leaves the board as it was and brings up the shop's WatchAd button, once.
        string folder = Saved("PlayerPrefs.json", "{\"lang\":\"en\"}", "PlayerData.gd", "{\"levelNumber\":1,\"stars\":15,\"chefPoints\":0}");
        string output = Run.Player("press Play;press SelectPack;press SelectLevel;buttons;press GiveHint;show;"
            + "press GiveHint;buttons;show;press HideStore;press Shuffle;swipe ART;show", folder);
        Ordered(output, "gemText: 5", "board: _..\nboard: A__\nboard: _..", "GemShopController.WatchAd", "board: _..\nboard: A__\nboard: _..",
            "board: _..\nboard: ART\nboard: _..");
        Assert.Equal(1, Count(output, "GemShopController.WatchAd"));
    }

    [Fact]
    public void EndOfPackWithRankUp()
    {
        string folder = Saved("PlayerPrefs.json", "{\"lang\":\"en\",\"playerLevel\":5,\"playerChefPoints\":8}");
        // Saved chef points 8 rise to 10 after level 5, counted up with two sounds, and the
        // rank-up, pack-complete image and a gift follow before returning to PackSelect.
        string output = Run.Player("press Play;press SelectPack;press SelectLevel 5;swipe CAT;swipe ACT;wait 2;show;"
            + "press HideGiftButton;press EndLevelController.Next;wait 1", folder);
        Assert.Contains("EndLevelController/endLevelGroup/popupGroup/chefPoints: 10", output);
        Assert.Contains("chefTitle: Newbie Baker", output);
        Assert.Contains("titleImage: [en/packcomplete]", output);
        Assert.Contains("numGiftsText: 1", output);
        Assert.Equal(2, Count(output, "sound: countUpPointsSound"));
        Assert.Contains("[analytics] leveledUp", output);
        Assert.Contains("[analytics] WinLevel5", output);
        Ordered(output, "scene: PlayScene", "scene: PackSelect");
    }

    [Fact]
    public void RatePromptOnceOnReachingLevel45()
    {
        // From level 44, finishing level 19 of pack 4 reaches 45 and brings the rate prompt.
        // Rating opens the store page, gemText reads 60, and hasRated is written to the saved
        // prefs.
        string folder = Saved("PlayerPrefs.json", "{\"lang\":\"en\",\"playerLevel\":44,\"playerChefPoints\":100}");
        string output = Run.Player("press Play;press SelectPack 4;press SelectLevel 19;swipe PLATE;swipe LATE;swipe PLEA;swipe TAPE;wait 2;"
            + "press EndLevelController.Rate;show", folder);
        Assert.Contains("OpenURL: https://play.google.com/", output);
        Assert.Contains("GemShopController/gemText: 60", output);
        Assert.Contains("\"hasRated\":1", File.ReadAllText(Path.Combine(folder, "PlayerPrefs.json")));
    }

    [Fact]
    public void GameMenuTutorialAndItemPanel()
    {
        string folder = Saved("PlayerPrefs.json", "{\"lang\":\"en\",\"playerLevel\":4}");
        string output = Run.Player("press Play;press SelectPack;press SelectLevel;show;press TutorialController.Hide;"
            + "press GameMenuController.Show;show;press GameMenuController.Mute;show;press Tutorial;show;press Menu;press SelectLevel 4", folder);
        // The tutorial label is printed twice: once when the level opens and again after the
        // Tutorial button.
        const string tutorial = "TutorialController/panel/label: Swipe the letters";
        Ordered(output, tutorial, "muteText: Sound Off", "muteText: Sound On", tutorial, "scene: LevelSelect", "scene: PlayScene");
        Assert.Equal(2, Count(output, tutorial));
        // The saved prefs record that the item shop was seen.
        Assert.Contains("\"hasseenitemshop\":1", File.ReadAllText(Path.Combine(folder, "PlayerPrefs.json")));
    }

    [Fact]
    public void DecorationsMenu()
    {
        string output = Run.Player(Level1 + "press DecorationsMenuController.Show;show;press ShowCakes;press Select 2;show;press Select 3;show;"
            + "press ShowBackgrounds;buttons;press Select 2;buttons");
        Ordered(output, "nameText: Green Cloth\nDecorationsMenuController/menuGroup/popup/scrollContent/DecorationButton(Clone)/priceText: 50", "titleText: Choose a table cloth",
            "PlayController/cake: [Cakes/cc_vanillacake]", "gemText: 0", "nameText: Strawberry Cake\nDecorationsMenuController/menuGroup/popup/titleText: Choose a cake",
            "DecorationsMenuController.ShowLines", "GemShopController.WatchAd");
        Assert.Equal(1, Count(output, "GemShopController.WatchAd"));
    }

    [Fact]
    public void Gifts()
    {
        // Every item a random gift may pick is already unlocked but the strawberry cake, the first gift.
        string folder = Saved("PlayerPrefs.json", "{\"lang\":\"en\",\"lootBoxes\":1}", "decorationsUnlock.dat", "cc_greencloth=True");
        string output = Run.Player("press LootBoxMenuController.Show;show;press OpenGift;show;press UseItem;show;"
            + "press LootBoxMenuController.Show;press BuyLootBox;show;press OpenGift;show;press Trade;show", folder);
        Ordered(output, "numberBoxesText: Unopened gifts: 1", "lootImage: [Cakes/cc_strawberrycake]\nLootBoxMenuController/menuGroup/popup/lootText: Strawberry Cake",
            "scene: PlayScene", "PlayController/cake: [Cakes/cc_strawberrycake]", "gemText: 25", "numberBoxesText: Unopened gifts: 1",
            "lootText: You already have this item", "label: Trade for 10", "gemText: 35");
        // The first gift is new; the second is a repeat that can be traded, taking gemText from 25
        // to 35, the 10 shown on the Trade label.
        Ordered(output, "GiftOpened isNew=True", "GiftOpened isNew=False");

        // A fresh folder without the unlocked cloth; opening the gift and going to the decorations
        // menu lands on the cake list with the cake button selected.
        string menu = Run.Player("press LootBoxMenuController.Show;press OpenGift;press GoToDecorationsMenu;show",
            Saved("PlayerPrefs.json", "{\"lang\":\"en\",\"lootBoxes\":1}"));
        Ordered(menu, "scene: PlayScene", "titleText: Choose a cake", "cakeButton: [buttonSpriteSelected]");
    }

    [Fact]
    public void GemShop()
    {
        string folder = Saved("PlayerPrefs.json", "{\"lang\":\"en\"}");
        string output = Run.Player("press ShowStore;press BuySmall;press RemoveAds;show;press WatchAd;show;press WatchAd;show", folder);
        // Both purchases are declined as unpaid, so gemText stays at 50 until the first ad adds
        // 10.
        Assert.Contains("[store] InitiatePurchase SmallPack: declined (unpaid)", output);
        Assert.Contains("[store] InitiatePurchase RemoveAds: declined (unpaid)", output);
        Ordered(output, "gemText: 50", "gemText: 60", "refused: the button for GemShopController.WatchAd", "gemText: 60");
        // The pattern accepts 30:00 or any 29:xx, so the countdown may tick while the run is in
        // progress.
        Assert.Matches(@"adText: (30:00|29:[0-5]\d)\n", output);
        Assert.Equal(1, Count(output, "[ads] Show rewardedVideo"));
        // The declined RemoveAds purchase leaves no removedAds key in the saved prefs.
        Assert.DoesNotContain("removedAds", File.ReadAllText(Path.Combine(folder, "PlayerPrefs.json")));
    }

    [Fact]
    public void BannerFromSecondSessionUnlessRemoved()
    {
        string folder = Run.NewFolder();
        // The first session shows no banner; the second, in the same folder, does.
        Assert.DoesNotContain("[ads] banner", Run.Player("press SelectEnglish", folder));
        Assert.Contains("[ads] banner", Run.Player("", folder));
        string prefs = Path.Combine(folder, "PlayerPrefs.json");
        // Inserts removedAds as the first key of the saved JSON object, so the third session shows
        // no banner.
        File.WriteAllText(prefs, File.ReadAllText(prefs).Replace("{", "{\"removedAds\":1,"));
        Assert.DoesNotContain("[ads] banner", Run.Player("", folder));
    }

    [Fact]
    public void ProgressSurvivesRestart()
    {
        string folder = Run.NewFolder();
        Run.Player(Level1 + "press GiveHint;swipe TAR;swipe ART;swipe RAT;wait 2;press EndLevelController.Next;wait 1;"
            + "press DecorationsMenuController.Show;press ShowCakes;press Select 2;press GameMenuController.Show;press GameMenuController.Mute", folder);
        // This run checks what the first one saved: one of two extras for level 1, gemText 40, the
        // vanilla cake and the mute setting, so no sound line is printed at all.
        string output = Run.Player("press Play;press SelectPack;show;press SelectLevel 2;press GameMenuController.Show;show", folder);
        Assert.Contains("completedText: Completed (1/2 extras)", output);
        Assert.Contains("titleText: Level 2", output);
        Assert.Contains("gemText: 40", output);
        Assert.Contains("PlayController/cake: [Cakes/cc_vanillacake]", output);
        Assert.Contains("muteText: Sound On", output);
        Assert.DoesNotContain("sound: ", output);
    }

    [Fact]
    public void LocalizedLabelsImagesAndFades()
    {
        string output = Run.Player("press SelectGerman;show;press Play;press SelectPack;press SelectLevel;press EndPackController.Show;show;"
            + "press EndPackController.Next;show;wait 0.5");
        Assert.Contains("GiftButton/label: Meine Geschenke", output);
        // Next slides the popup out for 0.75 s, then the fade takes 0.4 s: one second later the play scene is still shown.
        Ordered(output, "EndPackController/endPackGroup/popupGroup/image: [de/packcomplete]", "PlayController/titleText: Level 1",
            "PlayController/titleText: Level 1", "scene: PackSelect");
    }
}
