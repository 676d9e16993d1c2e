/*
 * Shows and hides a hint panel with its arrow, and records in PlayerPrefs under HasSeenPrefKey
 * that the hint has been shown.
 */
using UnityEngine;

public class ItemTeachingPanel : MonoBehaviour
{
    public GameObject panel;
    public GameObject arrow;
    public static string HasSeenPrefKey = "hasseenitemshop";
	// Use this for initialization
	void Awake()
    {
        // Awake runs before any Start, so the panel begins hidden even if another script's Start
        // calls Show.
        Hide();
    }

    void Start()
    {

    }
	
    public void Show()
    {
        PlayerPrefs.SetInt(HasSeenPrefKey, 1);
        this.arrow.SetActive(true);
        this.panel.SetActive(true);
    }

    public void Hide()
    {
        this.arrow.SetActive(false);
        this.panel.SetActive(false);
    }
	// Update is called once per frame
	void Update () {
		
	}
}
