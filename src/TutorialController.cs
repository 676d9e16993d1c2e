using UnityEngine;

/// <summary>
/// The how-to-play panel, opened on level 1 and from the in-game menu.
/// </summary>
public class TutorialController : MonoBehaviour
{
    public GameObject panel;

    // Hidden in Awake, not Start: PlayController.Start may already have called Show.
    void Awake()
    {
        panel.SetActive(false);
    }

    public void Show()
    {
        panel.SetActive(true);
    }

    public void Hide()
    {
        SoundManager.Instance.PlayClick();
        panel.SetActive(false);
    }
}
