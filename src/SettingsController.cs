/*
 * Drives the settings popup. Show refreshes the sound and language labels, activates the group and
 * slides the popup in; Hide slides it out and then deactivates it. Each button handler plays the
 * click sound first, then toggles mute, opens an external page, starts a purchase restore, or
 * fades out toward language selection.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SettingsController : MonoBehaviour
{
    public GameObject settingsGroup;
    public GameObject popup;
    public TextMeshProUGUI muteText;
    public TextMeshProUGUI musicText;

    public TextMeshProUGUI languageText;
    // Use this for initialization

    void Start()
    {
        settingsGroup.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Mute()
    {
        SoundManager.Instance.PlayClick();
        // A true result selects the sound_on_button text, the same key Show picks when IsMuted is
        // true, so both paths label one state alike.
        bool toggledState = SoundManager.Instance.ToggleMute();

        if (toggledState)
        {
            muteText.text = LocalizationManager.instance.GetLocalizedValue("sound_on_button");
        }
        else
        {
            muteText.text = LocalizationManager.instance.GetLocalizedValue("sound_off_button");
        }
    }

    public void PrivacyPolicy()
    {
        SoundManager.Instance.PlayClick();
        Application.OpenURL("http://www.publisher.example");
    }

    public void Support()
    {
        SoundManager.Instance.PlayClick();
        Application.OpenURL("http://www.studio.example");
    }

    public void RestorePurchases()
    {
        SoundManager.Instance.PlayClick();
        // Depends on Purchaser.Instance, which stays null until a Purchaser's Start has run.
        Purchaser.Instance.RestorePurchases();
    }

    public void ChangeLanguage()
    {
        FadeTransition.FadeOut("LanguageSelection");
    }

    /// <summary>
    /// Tags are matched exactly, and an unlisted tag leaves the label as it was. The language names
    /// are fixed text, not looked up through LocalizationManager.
    /// </summary>
    void SetLangText()
    {
        string localLanguageTag = LocalizationManager.instance.GetCurrentLanguage();

        if (localLanguageTag == "en")
        {
            languageText.text = "English";
        }

        if (localLanguageTag == "de")
        {
            languageText.text = "Deutsche";
        }

        if (localLanguageTag == "fr")
        {
            languageText.text = "français";
        }

        if (localLanguageTag == "it")
        {
            languageText.text = "italiano";
        }

        if (localLanguageTag == "es")
        {
            languageText.text = "Español";
        }

        if (localLanguageTag == "ru")
        {
            languageText.text = "русский";
        }

        if (localLanguageTag == "por")
        {
            languageText.text = "Português";
        }
    }

    public void Show()
    {
        SoundManager.Instance.PlayClick();

        if (SoundManager.Instance.IsMuted)
        {
            muteText.text = LocalizationManager.instance.GetLocalizedValue("sound_on_button");
        }
        else
        {
            muteText.text = LocalizationManager.instance.GetLocalizedValue("sound_off_button");
        }

        SetLangText();

        settingsGroup.SetActive(true);

        // The group is activated first, so the popup is visible while it slides from (0, 600) down
        // to (0, 0) over 0.75 seconds.
        Easer.Instance.Ease(Easings.Functions.BackEaseInOut, popup.transform, new Vector2(0, 600), new Vector2(0, 0), 0.75f);
    }

    public void Hide()
    {
        SoundManager.Instance.PlayClick();

        // Deactivation waits for the completion callback, so the popup stays visible while it
        // slides back out to (0, 600).
        Easer.Instance.Ease(Easings.Functions.BackEaseInOut, popup.transform, new Vector2(0, 0), new Vector2(0, 600), 0.75f, ()=> {
            settingsGroup.SetActive(false);
        });
    }
}
