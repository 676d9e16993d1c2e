/*
 * Runs the gift-opening popup. Show and every other action rebuild the popup through Reload, which
 * resets the result widgets, destroys any previous gift object and, if boxes remain, spawns a new
 * gift with a looping bounce tween stored in giftSequence. OpenGift rewinds that tween, triggers
 * the open animation, draws a decoration into itemWon and shows either a 10-star trade for a
 * duplicate or the next/decorations buttons for a new item. UseItem and GoToDecorationsMenu read
 * itemWon, so they only make sense after OpenGift has run. Trade, Next and BuyLootBox all end in
 * Reload, and Hide slides the popup away.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.Analytics;

public class LootBoxMenuController : MonoBehaviour
{
    public GameObject menuGroup;

    public GameObject popup;
    public GameObject noGiftsGroup;
    public Image lootImage;
    public Text lootText;
    public GameObject openButton;
    public GameObject tradeButton;
    public GameObject nextButton;
    public GameObject exitButton;
    public GameObject decorationsButton;
    public Text numberBoxesText;
    public Text titleText;
    public GameObject dailyText;
    public GemShopController shop;
    public GameObject levelUpParticles;
    public AudioSource openSound;
    public GameObject giftPrefab;
    public DecorationsMenuController decorationsMenu;
    public GameObject star;

    /// <summary>
    /// Hides the menu at load so nothing shows until Show or ShowDaily is called.
    /// </summary>
    void Awake()
    {
        menuGroup.SetActive(false);
    }

    void Start()
    {
        if(levelUpParticles != null)
        {
            levelUpParticles.SetActive(false);
        }
    }

    /// <summary>
    /// Decoration drawn by the latest OpenGift; UseItem and GoToDecorationsMenu act on this value.
    /// </summary>
    DecorationsManager.DecorationItem itemWon;
    /// <summary>
    /// The spawned gift and its looping idle tween; Reload kills the tween and destroys the gift
    /// before making a new pair.
    /// </summary>
    GameObject gift;
    Sequence giftSequence;

    public GameObject duplicateStarIcon;
    public Text duplicateText;

    public void OpenGift()
    {
        openButton.SetActive(false);

        // Rewind resets the idle bounce to its start and pauses it, so the Animator open animation
        // plays from a resting pose.
        giftSequence.Rewind();
        gift.GetComponentInChildren<Animator>().SetTrigger("StartOpen");

        openSound.Play();

        // The first gift ever opened is fixed: while the flag is still 0, GetFirstUnlock is used
        // instead of a random draw.
        int gotFirst = PlayerPrefs.GetInt("hasReceivedGift", 0);

        if (gotFirst == 0)
        {
            itemWon = DecorationsManager.GetFirstUnlock();
        }
        else
        {
            itemWon = DecorationsManager.GetRandomDecoration();
        }

        // Saved straight away so the first-gift choice is not repeated even if the app closes
        // before PlayerPrefs would otherwise be written.
        PlayerPrefs.SetInt("hasReceivedGift", 1);
        PlayerPrefs.Save();

        lootImage.gameObject.SetActive(true);
        lootImage.sprite = itemWon.GetIcon();
        // The icon starts at zero scale; the sequence waits 0.5s and then bounces it to full size
        // over 0.5s, so it appears after the gift begins opening.
        lootImage.rectTransform.localScale = Vector3.zero;

        Sequence scaleUp = DOTween.Sequence();
        scaleUp.AppendInterval(0.5f);
        scaleUp.Append(lootImage.rectTransform.DOScale(new Vector3(1f, 1f, 1f), 0.5f).SetEase(Ease.OutBounce));

        // Box counts read later in this method are taken after this call.
        LootBoxController.Use();

        // unlocked is read before UnlockItem runs below, so this branch reflects whether the item
        // was owned before this gift.
        if (itemWon.unlocked)
        {
            lootText.text = LocalizationManager.instance.GetLocalizedValue("already_found_text");
            duplicateStarIcon.SetActive(true);

            // For a duplicate, trade is the only one of the popup's action buttons left enabled;
            // its label shows the 10 stars that Trade pays.
            tradeButton.SetActive(true);
            tradeButton.GetComponentInChildren<TextMeshProUGUI>().text = LocalizationManager.instance.GetLocalizedValue("trade_text") + " 10";

            exitButton.SetActive(false);

            Analytics.CustomEvent("GiftOpened", new Dictionary<string, object>
              {
                  { "isNew", false }
              });
        }
        else
        {            
            Analytics.CustomEvent("GiftOpened", new Dictionary<string, object>
              {
                  { "isNew", true }
              });

            lootText.text = LocalizationManager.instance.GetLocalizedValue(itemWon.id);

            // Unlocking comes after the unlocked check so a new item is not mistaken for a
            // duplicate.
            DecorationsManager.UnlockItem(itemWon.id);

            // If more boxes remain, the player can go to the next gift; otherwise they are offered
            // the decorations menu.
            if (LootBoxController.GetNumberLootBoxes() > 0)
            {
                nextButton.SetActive(true);
            }
            else
            {
                decorationsButton.SetActive(true);
            }

            if (decorationsMenu != null)
            {
                decorationsMenu.SetNew();
            }
        }

        dailyText.SetActive(false);
        numberBoxesText.text = LocalizationManager.instance.GetLocalizedValue("unopened_text") + " " 
            + LootBoxController.GetNumberLootBoxes().ToString();
    }

    /// <summary>
    /// The star starts at a fixed local point and eases to a global position over 0.6s. The 10
    /// stars are only added in the completion callback, while Reload runs at once.
    /// </summary>
    public void Trade()
    {
        star.SetActive(true);
        star.transform.localPosition = new Vector2(38f, -182f);
        Easer.Instance.EaseGlobal(Easings.Functions.SineEaseIn, star.transform, star.transform.position, new Vector2(2.3f, 4.7f), 0.6f, () =>
        {
            star.SetActive(false);
            NewGameDataManager.AddStars(10);
        });

        Reload();
    }

    /// <summary>
    /// Resets every result widget to the unopened state, then either shows the empty group or
    /// spawns a fresh gift, depending on the box count.
    /// </summary>
    void Reload()
    {
        LootBoxController.Load();

        duplicateStarIcon.SetActive(false);

        lootImage.gameObject.SetActive(false);
        exitButton.SetActive(true);
        decorationsButton.SetActive(false);
        nextButton.SetActive(false);
        lootText.text = string.Empty;
        tradeButton.SetActive(false);
        dailyText.SetActive(false);
        titleText.text = LocalizationManager.instance.GetLocalizedValue("my_gifts_text");

        if (gift != null)
        {
            // The loop is killed before the gift is destroyed so it stops driving a transform that
            // is going away.
            giftSequence.Kill();
            Destroy(gift);
        }

        if (LootBoxController.GetNumberLootBoxes() == 0)
        {
            noGiftsGroup.SetActive(true);
            openButton.SetActive(false);
        }
        else
        {
            noGiftsGroup.SetActive(false);
            openButton.SetActive(true);

            // Parented under the popup; local position and scale are then reset so the gift sits
            // at the popup's centre.
            gift = (GameObject)Instantiate(giftPrefab, new Vector2(0f, 0f), new Quaternion(0f, 0f, 0f, 0f), popup.transform);
            gift.transform.localPosition = new Vector2(0f, 0f);
            gift.transform.localScale = new Vector2(1f, 1f);

            // Timeline: 1s idle, then world-Y moves of .25+.35+.25+4×.08 = 1.17s, so the hop runs
            // from 1s to 2.17s and each loop lasts 2.17s.
            Sequence mySequence = DOTween.Sequence();
            mySequence.AppendInterval(1f);
            mySequence.Append(gift.transform.DOMoveY(-.5f, .25f, false).SetEase(Ease.OutQuad));
            mySequence.Append(gift.transform.DOMoveY(.5f, .35f, false).SetEase(Ease.OutQuad));
            mySequence.Append(gift.transform.DOMoveY(0f, .25f, false).SetEase(Ease.InQuad));
            mySequence.Append(gift.transform.DOMoveY(-.16f, .08f, false).SetEase(Ease.OutQuad));
            mySequence.Append(gift.transform.DOMoveY(0f, .08f, false).SetEase(Ease.InQuad));
            mySequence.Append(gift.transform.DOMoveY(.08f, .08f, false).SetEase(Ease.OutQuad));
            mySequence.Append(gift.transform.DOMoveY(0f, .08f, false).SetEase(Ease.InQuad));

            // The squash at 1s matches the take-off, and the chained OnComplete stretches it to
            // 1.05 while the gift rises.
            mySequence.Insert(1f, gift.transform.DOScaleY(.7f, .25f).OnComplete(() => {
                gift.transform.DOScaleY(1.05f, .35f);
            }));
            // Inserted at 1.85s, which is 1+.25+.35+.25, the moment the gift lands at Y 0, giving
            // a small landing squash and rebound.
            mySequence.Insert(1.85f, gift.transform.DOScaleY(.9f, .08f).SetEase(Ease.OutQuad).OnComplete(() => {
                gift.transform.DOScaleY(1f, .08f).SetEase(Ease.InQuad).OnComplete(() => {
                gift.transform.DOScaleY(1.1f, .08f).SetEase(Ease.InQuad).OnComplete(() => {
                gift.transform.DOScaleY(1f, .08f).SetEase(Ease.InQuad);
            }); }); }));

            mySequence.Insert(1f, gift.transform.DOScaleX(1.05f, .25f).SetEase(Ease.OutQuad).OnComplete(() => {
                gift.transform.DOScaleX(.9f, .4f).OnComplete(() => {
                gift.transform.DOScaleX(1f, .3f);
            }); }));
            // Inserted at 2.01s, which is 1.85+.08+.08, the second small touchdown.
            mySequence.Insert(2.01f, gift.transform.DOScaleX(.95f, .08f).SetEase(Ease.OutQuad).OnComplete(() => {
                gift.transform.DOScaleX(1f, .08f).SetEase(Ease.InQuad);
            }));

            // -1 repeats the whole 2.17s cycle until Reload or Hide removes it.
            mySequence.SetLoops(-1);
            giftSequence = mySequence;
        }

        numberBoxesText.text = LocalizationManager.instance.GetLocalizedValue("unopened_text") + " "
            + LootBoxController.GetNumberLootBoxes().ToString();

        if (levelUpParticles != null)
        {
            levelUpParticles.SetActive(false);
        }
    }

    /// <summary>
    /// A box costs 25 stars: with 30 stars a box is added and 5 stars remain; with 20 the gem shop
    /// opens instead.
    /// </summary>
    public void BuyLootBox()
    {
        if (NewGameDataManager.GetStars() >= 25)
        {
            LootBoxController.Add(1);
            NewGameDataManager.UseStars(25);
            Reload();
        }
        else
        {           
            shop.ShowStore();
        }
    }

    /// <summary>
    /// Equips itemWon in the slot that matches its type and refreshes the play scene if a
    /// decorations menu is linked. A type with no case applies nothing, but the scene change or
    /// Hide still runs.
    /// </summary>
    public void UseItem()
    {
        switch (itemWon.type)
        {
            case DecorationsManager.DecorationType.CAKE:
                {
                    DecorationsManager.SetCake(itemWon.id);

                    if (decorationsMenu != null)
                    {
                        decorationsMenu.UpdateCakeInPlayScene();
                    }

                    break;
                }
            case DecorationsManager.DecorationType.LETTER:
                {
                    DecorationsManager.SetLetters(itemWon.id);

                    if (decorationsMenu != null)
                    {
                        decorationsMenu.UpdateLettersInPlayScene();
                    }

                    break;
                }
            case DecorationsManager.DecorationType.LINE:
                {
                    DecorationsManager.SetLine(itemWon.id);

                    if (decorationsMenu != null)
                    {
                        decorationsMenu.UpdateLineInPlayScene();
                    }

                    break;
                }
            case DecorationsManager.DecorationType.BACKGROUND:
                {
                    DecorationsManager.SetBackground(itemWon.id);

                    if (decorationsMenu != null)
                    {
                        decorationsMenu.UpdateBackgroundInPlayScene();
                    }

                    break;
                }
        }

        if (SceneManager.GetActiveScene().name != "PlayScene")
        {
            SceneManager.LoadScene("PlayScene");
        }
        else
        {
            Hide();
        }
    }

    public void Next()
    {
        SoundManager.Instance.PlayClick();

        Reload();
    }

    /// <summary>
    /// The daily text and title are set after Show, because the Reload inside Show hides dailyText
    /// and sets the regular title.
    /// </summary>
    public void ShowDaily()
    {
        Show();
        dailyText.SetActive(true);
        titleText.text = LocalizationManager.instance.GetLocalizedValue("daily_gift_text");
    }

    public void GoToDecorationsMenu()
    {
        Analytics.CustomEvent("UseItem");

        // These are static fields, so their values stay in place across the PlayScene load.
        DecorationsMenuController.selectedType = itemWon.type; //set the right tab to be open

        if (SceneManager.GetActiveScene().name != "PlayScene")
        {
            DecorationsMenuController.showOnPlayStart = true;
            SceneManager.LoadScene("PlayScene");
        }
        else if (decorationsMenu != null)
        {
            Hide();
            decorationsMenu.Show();
        }
    }

    /// <summary>
    /// Reload runs first so the content is built before the popup eases down from 600 units above
    /// to its place over 0.75s.
    /// </summary>
    public void Show()
    {
        Reload();

        star.SetActive(false);

        menuGroup.SetActive(true);
        titleText.text = LocalizationManager.instance.GetLocalizedValue("my_gifts_text");
        Easer.Instance.Ease(Easings.Functions.BackEaseInOut, popup.transform, new Vector2(0f, 600f), new Vector2(0f, 0f), .75f, null);
    }

    /// <summary>
    /// The gift is destroyed at once, but menuGroup is only disabled when the 0.75s slide-out
    /// finishes.
    /// </summary>
    public void Hide()
    {
        if (gift != null)
        {
            Destroy(gift);
        }

        SoundManager.Instance.PlayClick();
        Easer.Instance.Ease(Easings.Functions.BackEaseInOut, popup.transform, new Vector2(0f, 0f), new Vector2(0f, 600f), .75f, () =>
        {
            menuGroup.SetActive(false);
        });
    }

    void Update()
    {

    }
}
