using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start of the game. Runs in Start, after every manager in the Loading scene has run Awake.
/// </summary>
public class LoadingController : MonoBehaviour
{
    void Start()
    {
        LocalizationManager.instance.LoadLocalizedText(LocalizationManager.instance.GetSavedLang());
        NewGameDataManager.Setup();

        // Load must come before the items are added, since it replaces the saved unlock table.
        DecorationsManager.Load();
        DecorationsManager.AddDecoration(DecorationsManager.DecorationType.CAKE, "cc_chocolatecake", "Chocolate Cake", 0, true);
        DecorationsManager.AddDecoration(DecorationsManager.DecorationType.CAKE, "cc_vanillacake", "Vanilla Cake", 0, true);
        DecorationsManager.AddDecoration(DecorationsManager.DecorationType.CAKE, "cc_strawberrycake", "Strawberry Cake", 50);
        DecorationsManager.AddDecoration(DecorationsManager.DecorationType.BACKGROUND, "cc_redcloth", "Red Cloth", 0, true);
        DecorationsManager.AddDecoration(DecorationsManager.DecorationType.BACKGROUND, "cc_greencloth", "Green Cloth", 50);
        DecorationsManager.AddDecoration(DecorationsManager.DecorationType.LETTER, "vanilla", "Vanilla", 0, true);
        DecorationsManager.AddDecoration(DecorationsManager.DecorationType.LETTER, "red", "Red", 0, true);
        DecorationsManager.AddLineDecoration(DecorationsManager.DecorationType.LINE, "chocolateline", "Chocolate Line", 0, new Color(0.36f, 0.2f, 0.09f), true);

        LootBoxController.Load();

        // The session count is raised after the ads' setup, so the banner shows from the second
        // start on.
        AdManager.instance.Setup();
        NewGameDataManager.IncSessions();

        if (LocalizationManager.instance.GetCurrentLanguage() == "NA")
        {
            SceneManager.LoadScene("LanguageSelection");
        }
        else
        {
            SceneManager.LoadScene("MainMenu");
        }
    }
}
