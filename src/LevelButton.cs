/*
 * Sets up one entry in the level list from its number and progress flags, and on tap opens that
 * level if it is unlocked. Completed levels show a star that turns blue once all of the level's
 * extra words are found, with a found/max count in the caption. Locked levels hide the button
 * image and fade their text.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelButton : MonoBehaviour
{

    public Text nameText;
    public Text completedText;

    public Image buttonImg;

    public Image star;
    public Sprite blueStar;
    public Sprite emptyStar;
    public Sprite currentLevelImg;

    private bool unlocked;
    private bool completed;
    private int levelNumber;
    private int numberLetters;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Must run before SelectLevel, which relies on the stored number and unlocked flag.
    /// </summary>
    public void Setup(int levelNumber, bool unlocked, bool completed)
    {
        this.transform.localScale = new Vector3(1, 1, 1);
        this.levelNumber = levelNumber;
        this.unlocked = unlocked;
        this.completed = completed;
        this.nameText.text = LocalizationManager.instance.GetLocalizedValue("level_text") + " " + levelNumber.ToString();
        if (completed)
        {
            this.star.gameObject.SetActive(true);
            this.star.sprite = emptyStar;
            // Example: 3 of 5 extras found shows the count with the empty star, and 5 of 5
            // switches it to blueStar. A level with no extra words shows only the completed text.
            int maxExtras = NewGameDataManager.GetMaxNumberExtraWords(levelNumber);
            if (maxExtras > 0)
            {
                int completedExtras = NewGameDataManager.GetFoundExtraWords(levelNumber).Count;
                this.completedText.text = LocalizationManager.instance.GetLocalizedValue("level_select_completed") + " (" + completedExtras + "/" + maxExtras + " " + LocalizationManager.instance.GetLocalizedValue("extras_button") + ")";
                if (completedExtras == maxExtras)
                {
                    this.star.gameObject.SetActive(true);
                    this.star.sprite = blueStar;
                }
            }
            else
            {
                this.completedText.text = LocalizationManager.instance.GetLocalizedValue("level_select_completed");
            }
        }
        else
        {
            // The current-level sprite marks any level that is not yet completed.
            buttonImg.sprite = currentLevelImg;
            this.completedText.text = LocalizationManager.instance.GetLocalizedValue("level_select_not_completed");
            this.star.gameObject.SetActive(false);
        }
        if (!unlocked)
        {
            buttonImg.gameObject.SetActive(false);
            // Dims every Text under this button, including nameText and completedText, to 40%
            // opacity.
            Text[] texts = transform.GetComponentsInChildren<Text>();
            for (int i = 0; i < texts.Length; i++)
            {
                Color col = texts[i].color;
                texts[i].color = new Color(col.r, col.g, col.b, 0.4f);
            }
        }
    }

    public void SelectLevel()
    {
        // Taps on locked levels are ignored, without the click sound.
        if (unlocked)
        {
            SoundManager.Instance.PlayClick();
            NewGameDataManager.CurrentLevelNumber = this.levelNumber;
            FadeTransition.FadeOut("PlayScene");
        }
    }
}
