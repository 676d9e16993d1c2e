/*
 * Represents one entry in the pack selection list. Setup fills its labels and styles it by lock
 * and completion state, and tapping an unlocked entry records it as the current pack before fading
 * to level select.
 */
using UnityEngine;
using UnityEngine.UI;

public class PackButton : MonoBehaviour
{
    public Text nameText;
    public Text numberLettersText;
    public Image buttonImg;
    public Sprite currentPackImg;

    bool unlocked = false;
    bool completed = false;

    private int packNumber;
    private string packName;
    private int numberLetters;

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Stores the pack's state and fills the name and the localized letter-count label. Locked
    /// packs hide the button image and dim every child Text to 40% opacity, an unlocked but
    /// unfinished pack gets currentPackImg, and completed packs keep the prefab sprite.
    /// </summary>
    public void Setup(string packName, int packNumber, int numberLetters, bool unlocked, bool completed)
    {
        transform.localScale = new Vector3(1, 1, 1);
        this.packName = packName;
        this.packNumber = packNumber;
        this.unlocked = unlocked;
        this.completed = completed;
        this.numberLetters = numberLetters;

        nameText.text = packName;
        numberLettersText.text = numberLetters.ToString() + " " + LocalizationManager.instance.GetLocalizedValue("pack_select_letters_text");

        if (!unlocked)
        {
            buttonImg.gameObject.SetActive(false);
            Text[] texts = transform.GetComponentsInChildren<Text>();
            for (int i = 0; i < texts.Length; i++)
            {
                Color c = texts[i].color;
                texts[i].color = new Color(c.r, c.g, c.b, 0.4f);
            }
        }
        if(unlocked && !completed)
        {
           buttonImg.sprite = currentPackImg;
        }
    }

    /// <summary>
    /// Taps on locked packs are ignored; otherwise the chosen pack number is shared through
    /// NewGameDataManager before the scene changes.
    /// </summary>
    public void SelectPack()
    {
        if (unlocked)
        {
            SoundManager.Instance.PlayClick();
            NewGameDataManager.CurrentPackNumber = packNumber;
            FadeTransition.FadeOut("LevelSelect");
        }
    }
}
