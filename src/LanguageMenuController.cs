/*
 * Language picker scene. Each button loads that language's localized text, reloads
 * language-dependent game data and level JSON, then returns to MainMenu. The back button is hidden
 * while the current language is "NA", so a language must be chosen before leaving.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LanguageMenuController : MonoBehaviour
{
    public GameObject backButton;

	// Use this for initialization
	void Start ()
    {
        if (LocalizationManager.instance.GetCurrentLanguage() == "NA")
        {
            backButton.SetActive(false);
        }
        else
        {
            backButton.SetActive(true);
        }
	}
	
    public void SelectEnglish()
    {
        // Level.Load chooses its file from LocalizationManager's current language, so this order
        // keeps the level data in the language just picked.
        LocalizationManager.instance.LoadLocalizedText("en");
        NewGameDataManager.LoadLanguage();
        Level.Load();
        SceneManager.LoadScene("MainMenu");
    }

    public void SelectGerman()
    {
        LocalizationManager.instance.LoadLocalizedText("de");
        NewGameDataManager.LoadLanguage();
        Level.Load();
        SceneManager.LoadScene("MainMenu");
    }

    public void SelectFrench()
    {
        LocalizationManager.instance.LoadLocalizedText("fr");
        NewGameDataManager.LoadLanguage();
        Level.Load();
        SceneManager.LoadScene("MainMenu");
    }

    public void SelectItalian()
    {
        LocalizationManager.instance.LoadLocalizedText("it");
        NewGameDataManager.LoadLanguage();
        Level.Load();
        SceneManager.LoadScene("MainMenu");
    }

    public void SelectSpanish()
    {
        LocalizationManager.instance.LoadLocalizedText("es");
        NewGameDataManager.LoadLanguage();
        Level.Load();
        SceneManager.LoadScene("MainMenu");
    }

    public void SelectRussian()
    {
        LocalizationManager.instance.LoadLocalizedText("ru");
        NewGameDataManager.LoadLanguage();
        Level.Load();
        SceneManager.LoadScene("MainMenu");
    }

    public void SelectPortugese()
    {
        // Uses the code "por", which is the code Level.Load matches for LevelJSON_por.
        LocalizationManager.instance.LoadLocalizedText("por");
        NewGameDataManager.LoadLanguage();
        Level.Load();
        SceneManager.LoadScene("MainMenu");
    }

    public void Back()
    {
        // Leaves without changing the language or reloading any data.
        SceneManager.LoadScene("MainMenu");
    }

    // Update is called once per frame
    void Update () {
		
	}
}
