using UnityEngine;

/// <summary>
/// Plays the menu sounds and keeps the mute setting; one instance lives across scenes.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public AudioSource clickSound;
    public AudioSource wooshSound;

    public static SoundManager Instance { get; private set; }

    private bool muted;

    public bool IsMuted
    {
        get { return muted; }
    }

    void Awake()
    {
        // A second copy destroys itself so only the first instance stays across scenes.
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);

        muted = PlayerPrefs.GetInt("muted", 0) == 1;
        ApplyMute();
    }

    public void PlayClick()
    {
        clickSound.Play();
    }

    public void PlayWoosh()
    {
        wooshSound.Play();
    }

    /// <summary>
    /// Flips and saves the mute setting; returns true when sound is now muted.
    /// </summary>
    public bool ToggleMute()
    {
        muted = !muted;
        PlayerPrefs.SetInt("muted", muted ? 1 : 0);
        PlayerPrefs.Save();
        ApplyMute();
        return muted;
    }

    private void ApplyMute()
    {
        AudioListener.volume = muted ? 0f : 1f;
    }
}
