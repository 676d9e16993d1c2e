// The console player's scenes: stand in for the engine's scene files. Each scene is built in code
// with the objects its scripts bind and no more: a still-empty public field gets a child object
// named after it (with the component its type needs), or the scene's one instance of the game
// component it names. Popups nest their contents under their group, so a hidden group hides them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

static class Scenes
{
    static readonly Assembly Game = typeof(PlayController).Assembly;
    static readonly Type[] Parts = { typeof(Text), typeof(TextMeshProUGUI), typeof(TextMesh), typeof(Image), typeof(Button), typeof(ScrollRect),
        typeof(AudioSource), typeof(SpriteRenderer), typeof(LineRenderer), typeof(Animator) };
    static readonly List<MonoBehaviour> made = new List<MonoBehaviour>();
    static readonly Dictionary<MonoBehaviour, (Transform into, string[] outside)> groups = new Dictionary<MonoBehaviour, (Transform, string[])>();

    public static void Build(string scene)
    {
        made.Clear();
        groups.Clear();
        switch (scene)
        {
            case "Loading":
                Make<LocalizationManager>();
                Make<Easer>();
                Make<SoundManager>();
                Make<SessionManager>();
                Make<AdManager>();
                Make<Purchaser>();
                Make<LoadingController>();
                break;
            case "LanguageSelection":
                LanguageMenuController languages = Make<LanguageMenuController>();
                Fill(languages);
                Tap(languages.backButton, languages, "Back");
                break;
            case "MainMenu":
                MainMenuCake cake = Make<MainMenuCake>();
                cake.excitingBits = new[] { Bit(cake.transform, "excitingBit1"), Bit(cake.transform, "excitingBit2") };
                foreach (GameObject bit in cake.excitingBits)
                {
                    bit.SetActive(false);
                }
                cake.titleAnimation = Child(cake.transform, "titleAnimation", false);
                cake.loopingStarParticlesTop = Child(cake.transform, "loopingStarParticlesTop", false);
                cake.loopingStarParticlesBottom = Child(cake.transform, "loopingStarParticlesBottom", false);
                cake.transform.localPosition = new Vector3(0, 600, 0);
                Group(Make<SettingsController>(), "settingsGroup", "popup");
                Shop();
                Gifts();
                Label(GiftButton().transform.parent, "my_gifts_text");
                Make<MainMenuController>();
                break;
            case "PackSelect":
                Make<PackSelectController>().packButtonPrefab = Prefab(Make<PackButton>().gameObject);
                break;
            case "LevelSelect":
                Make<LevelSelectController>().levelButtonPrefab = Prefab(Make<LevelButton>().gameObject);
                break;
            case "PlayScene":
                PlayScene();
                break;
        }
        if (scene != "Loading")
        {
            Make<FadeTransition>();
        }
        foreach (MonoBehaviour c in made)
        {
            Fill(c);
        }
        foreach (MonoBehaviour c in made)
        {
            Link(c);
        }
    }

    static void PlayScene()
    {
        Make<CrosswordBoard>();
        CakeLetter letter = Make<SpriteRenderer>(null, "CakeLetter").gameObject.AddComponent<CakeLetter>();
        Make<CakeLettersController>().cakeLetterPrefab = letter;
        Prefab(letter.gameObject);
        Make<ComboController>();
        TutorialController tutorial = Make<TutorialController>();
        tutorial.panel = Child(tutorial.transform, "panel");
        Label(tutorial.panel.transform, "tutorial_text");

        EndLevelController end = Make<EndLevelController>();
        Transform popup = Group(end, "endLevelGroup", "popupGroup");
        end.spinner = Child(popup, "spinner", false);
        end.spinner.AddComponent<Rotate>();
        end.levelUpNotif = Child(popup, "levelUpNotif", false);
        GameObject bits = new GameObject("ExcitingBits");
        for (int i = 1; i <= 3; i++)
        {
            Bit(bits.transform, "bit" + i);
        }
        end.excitingBitsPrefab = Prefab(bits);
        Fill(end);
        Tap(end.nextGroup, end, "Next");
        Tap(end.rateGroup, end, "Rate");
        Tap(end.giftGroup, end, "HideGiftButton");

        EndPackController endPack = Make<EndPackController>();
        Make<Image>(Group(endPack, "endPackGroup", "popupGroup"), "image").gameObject.AddComponent<LocalizedImage>().key = "packcomplete";

        Shop();
        Group(Make<GameMenuController>(), "menuGroup", "popup");

        // The decorations menu copies an inactive item button kept in the scene.
        DecorationsMenuController decorations = Make<DecorationsMenuController>();
        DecorationButton item = Make<DecorationButton>(Group(decorations, "menuGroup", "popup", "newLabel"), "DecorationButton");
        item.decorationsMenu = decorations;
        item.gameObject.SetActive(false);
        decorations.decorationButtonPrefab = item;
        Fill(decorations);
        Tap(decorations.cakeButton, decorations, "ShowCakes");
        Tap(decorations.backgroundButton, decorations, "ShowBackgrounds");
        Tap(decorations.letterButton, decorations, "ShowLetters");
        Tap(decorations.lineButton, decorations, "ShowLines");

        Make<ItemTeachingPanel>();
        Gifts();
        GiftButton();

        // Made last, so its Start runs after the other controllers have started.
        PlayController play = Make<PlayController>();
        play.cake = Make<SpriteRenderer>(play.transform, "cake").gameObject;
        play.extraWordsPopup = Child(play.transform, "extraWordsPopup");
        play.extraWordsScrollContent = Child(play.extraWordsPopup.transform, "extraWordsScrollContent").transform;
        play.extraWordsIcon = Child(play.transform, "extraWordsIcon");
        play.extraWordsCountText = Make<Text>(play.extraWordsIcon.transform, "extraWordsCountText");
        play.ExtraWordsStar = Child(play.extraWordsIcon.transform, "ExtraWordsStar", false);
        play.ExtraWordsParticleSys = Child(play.transform, "ExtraWordsParticleSys", false);
        play.extraWordsListText = Prefab(Make<Text>(null, "extraWord").gameObject);
    }

    static void Shop()
    {
        GemShopController shop = Make<GemShopController>();
        Group(shop, "shopGroup", "popup", "gemText");
        Fill(shop);
        Tap(shop.adButton, shop, "WatchAd");
    }

    static void Gifts()
    {
        GiftDataStruct gift = Make<GiftDataStruct>(null, "Gift");
        gift.animation = Make<Animator>(gift.transform, "animation").gameObject;
        LootBoxMenuController gifts = Make<LootBoxMenuController>();
        gifts.giftPrefab = Prefab(gift.gameObject);
        Group(gifts, "menuGroup", "popup");
        Fill(gifts);
        Make<TextMeshProUGUI>(gifts.tradeButton.transform, "label");
        Tap(gifts.openButton, gifts, "OpenGift");
        Tap(gifts.tradeButton, gifts, "Trade");
        Tap(gifts.nextButton, gifts, "Next");
        Tap(gifts.decorationsButton, gifts, "GoToDecorationsMenu");
    }

    /// <summary>The gift count button; returns its bouncing group.</summary>
    static GameObject GiftButton()
    {
        GiftButton button = Make<GiftButton>();
        button.buttonGroup = Child(button.transform, "buttonGroup");
        button.buttonGroup.AddComponent<Bouncer>();
        button.numGiftsText = Make<TextMeshProUGUI>(button.buttonGroup.transform, "numGiftsText");
        return button.buttonGroup;
    }

    static T Make<T>(Transform parent = null, string name = null) where T : Component
    {
        T c = Child(parent, name ?? typeof(T).Name).AddComponent<T>();
        if (c is MonoBehaviour m && m.GetType().Assembly == Game)
        {
            made.Add(m);
        }
        return c;
    }

    static GameObject Child(Transform parent, string name, bool active = true)
    {
        // The cast below works because every object here carries a RectTransform whose rect can be
        // set; in Unity a new GameObject has a plain Transform, and RectTransform.rect has no
        // setter.
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        ((RectTransform)go.transform).rect = new Rect(0, 0, 100, 100);
        go.SetActive(active);
        return go;
    }

    static GameObject Bit(Transform parent, string name)
    {
        GameObject bit = Make<Image>(parent, name).gameObject;
        bit.AddComponent<ExcitingBurstMoveAnimation>();
        return bit;
    }

    static void Label(Transform parent, string key)
    {
        Make<Text>(parent, "label").gameObject.AddComponent<LocalizedText>().key = key;
    }

    static void Tap(GameObject tapped, MonoBehaviour target, string method)
    {
        Tap(tapped.AddComponent<Button>(), target, method);
    }

    static void Tap(Button button, MonoBehaviour target, string method)
    {
        // A tap calls the named method on the target, where a Unity Button would instead fire its
        // onClick event.
        button.clickTarget = target;
        button.clickMethod = method;
    }

    /// <summary>Makes a group and its popup for the component's two fields; its other parts go into the popup.</summary>
    static Transform Group(MonoBehaviour c, string group, string popup, params string[] outside)
    {
        GameObject g = Child(c.transform, group), p = Child(g.transform, popup);
        c.GetType().GetField(group).SetValue(c, g);
        c.GetType().GetField(popup).SetValue(c, p);
        groups[c] = (p.transform, outside);
        return p.transform;
    }

    /// <summary>Gives each still-empty object or part field a child named after it (sounds stay outside
    /// popups), and each sprite field a sprite named after it.</summary>
    static void Fill(MonoBehaviour c)
    {
        groups.TryGetValue(c, out var group);
        foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            Type t = f.FieldType;
            if (f.GetValue(c) != null || (t != typeof(GameObject) && !typeof(Transform).IsAssignableFrom(t) && !Parts.Contains(t) && t != typeof(Sprite)))
            {
                continue;
            }
            if (t == typeof(Sprite))
            {
                // A sprite the scene assigns (no resource): named after the field.
                f.SetValue(c, new Sprite { name = f.Name });
                continue;
            }
            bool inGroup = group.into != null && t != typeof(AudioSource) && !group.outside.Contains(f.Name);
            GameObject go = Child(inGroup ? group.into : c.transform, f.Name);
            if (t == typeof(Button))
            {
                go.AddComponent<Image>();
            }
            f.SetValue(c, t == typeof(GameObject) ? go : typeof(Transform).IsAssignableFrom(t) ? go.transform : go.AddComponent(t));
        }
    }

    /// <summary>Points each still-empty field naming a game component at the scene's one instance.</summary>
    static void Link(MonoBehaviour c)
    {
        foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            MonoBehaviour one = made.FirstOrDefault(f.FieldType.IsInstanceOfType);
            if (f.GetValue(c) == null && f.FieldType.Assembly == Game && one != null)
            {
                f.SetValue(c, one);
            }
        }
    }

    /// <summary>Fills the hierarchy's components, then takes it out of the scene as a prefab.</summary>
    static GameObject Prefab(GameObject root)
    {
        foreach (MonoBehaviour c in made.Where(m => m.transform.root == root.transform).ToList())
        {
            Fill(c);
            made.Remove(c);
        }
        EngineLoop.MarkPrefab(root);
        return root;
    }
}
