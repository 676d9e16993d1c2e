/*
 * Runs the in-game pause popup. Start hides it, Show slides it in and sets the sound button label,
 * and the buttons lead to the level menu, the mute toggle or the tutorial. Every action plays the
 * click sound first.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameMenuController : MonoBehaviour
{
    public GameObject menuGroup;
    public GameObject popup;
    public TutorialController tutorial;

    public Text muteText;

	// Use this for initialization
	void Start ()
    {
        this.menuGroup.SetActive(false);
        this.popup.SetActive(false);
    }

    public void Show()
    {
        SoundManager.Instance.PlayClick();
        this.menuGroup.SetActive(true);
        this.popup.SetActive(true);
        // The label names the action the button will take, so a muted game offers sound on. The
        // popup then eases from y 600 to 0 over 0.75 seconds.
        bool isMuted = SoundManager.Instance.IsMuted;
        if (isMuted)
        {
            muteText.text = LocalizationManager.instance.GetLocalizedValue("sound_on_button");
        }
        else
        {
            muteText.text = LocalizationManager.instance.GetLocalizedValue("sound_off_button");
        }
        Easer.Instance.Ease(Easings.Functions.BackEaseInOut, this.popup.transform, new Vector2(0, 600), new Vector2(0, 0), 0.75f);
    }

    public void Menu()
    {
        SoundManager.Instance.PlayClick();
        FadeTransition.FadeOut("LevelSelect");
    }

    public void Mute()
    {
        SoundManager.Instance.PlayClick();
        // ToggleMute returns the new state, which picks the label the same way as in Show.
        bool isMuted = SoundManager.Instance.ToggleMute();
        if (isMuted)
        {
            muteText.text = LocalizationManager.instance.GetLocalizedValue("sound_on_button");
        }
        else
        {
            muteText.text = LocalizationManager.instance.GetLocalizedValue("sound_off_button");
        }
    }

    public void Tutorial()
    {
        SoundManager.Instance.PlayClick();
        // Closes without the slide animation so the tutorial appears at once.
        this.menuGroup.SetActive(false);
        this.popup.SetActive(false);
        this.tutorial.Show();
    }

    public void Hide()
    {
        SoundManager.Instance.PlayClick();
        Easer.Instance.Ease(Easings.Functions.BackEaseInOut, this.popup.transform, new Vector2(0, 0), new Vector2(0, 600), 0.75f, () =>
        {
            this.menuGroup.SetActive(false);
            this.popup.SetActive(false);
        });
    }

    // Update is called once per frame
    void Update()
    {

    }
}
